/*
 * Binds one SDK parameter to up to two WinForms controls: a label control that shows the
 * parameter's label text and a value control that shows its current value. The constructor picks
 * which standard attributes to observe from the controls given and the handling and validity flags
 * set. The inherited observer machinery later delivers attribute changes to Update, which maps
 * validity to Visible, the current value to Text, and handling to Enabled. Label text arrives
 * through the string Update overload.
 */
using System;
using System.Windows.Forms;

using SDKTYPELIBLib;

namespace GenericSDK.ControlBase
{
     /// <summary>
     /// Summary description for CWControlObserver.
     /// 
     /// This observer helps to automate the updating of generic controls (i.e. textbox, listbox 
     /// combobox, checkboxes, ......) and to reduce the effort to derive a CWBaseSDKControl Control.
     /// It should work in most cases, but not all, because it has to make a few assumptions.
     /// In most cases deriving a class from CWControlObserver with a special control handling should work.
     /// </summary>
     public class CWControlObserver : CWSingleObserver
     {
          private Control _LabelControl                 = null;
          private bool    _bLabelHandling               = false;
          private bool    _bLabelValidity               = false;
          
          private Control _ValueControl                 = null;
          private bool    _bValueHandling               = false;
          private bool    _bValueValidity               = false;
          
          /// <summary>
          /// Shortest form: a label control only, with both handling and validity applied to it.
          /// </summary>
          public CWControlObserver(enumSDKAccessType enAccess, string ParameterName, 
               Control labelControl) 
               : this(enAccess, ParameterName, labelControl, true, true, null, false, false)
          {
          }
          
          public CWControlObserver(enumSDKAccessType enAccess, string ParameterName, 
               Control labelControl, bool bUseLabelHandling, bool bUseLabelValidity) 
               : this(enAccess, ParameterName, labelControl, bUseLabelHandling, bUseLabelValidity, null, false, false)
          {
          }
          
          public CWControlObserver(enumSDKAccessType enAccess, string ParameterName, 
               Control labelControl, bool bUseLabelHandling, bool bUseLabelValidity, 
               Control valueControl, bool bUseValueHandling, bool bUseValueValidity) 
               : base(enAccess, ParameterName)
          {
               // At least one control is required; passing null for both throws.
               if (labelControl == null && valueControl == null)
                    throw new Exception("CWControlObserver doesn't make sense without referencing any control (LabelControl and/or ValueControl)\n");
               _LabelControl     = labelControl;
               _ValueControl     = valueControl;
               _bLabelHandling   = bUseLabelHandling;
               _bLabelValidity   = bUseLabelValidity;
               _bValueHandling   = bUseValueHandling;
               _bValueValidity   = bUseValueValidity;
               // Attributes added here are only recorded, because the object observer is obtained
               // later in Initialize, which then attaches them.
               if (_LabelControl != null)
                    AddAttribute(enumSDKStdAttributeObserver.SDK_STD_ATTR_OBSERVER_LABEL);
               if (_ValueControl != null)
                    AddAttribute(enumSDKStdAttributeObserver.SDK_STD_ATTR_OBSERVER_CURRENT_VALUE);
               // Handling and validity are observed once if either control wants them; Update then
               // checks each control's own flag, so a control without the flag is left untouched.
               if ((_LabelControl != null && _bLabelHandling) ||
                    (_ValueControl != null && _bValueHandling))
                    AddAttribute(enumSDKStdAttributeObserver.SDK_STD_ATTR_OBSERVER_HANDLING);
               if ((_LabelControl != null && _bLabelValidity) ||
                    (_ValueControl != null && _bValueValidity))
                    AddAttribute(enumSDKStdAttributeObserver.SDK_STD_ATTR_OBSERVER_VALIDITY);
          }

          /// <summary>
          /// Drops the control references before the base detaches the observers; Update checks
          /// both for null, so updates arriving later are ignored.
          /// </summary>
          public override void Release()
          {
               this._LabelControl   = null;
               this._ValueControl   = null;
               base.Release();
          }

          public override void Update(int hObserver, object varNewValue)
          {
               // hObserver is read as the attribute type; attribute types not listed below are
               // ignored.
               switch ((enumSDKStdAttributeObserver)hObserver)
               {
                    case enumSDKStdAttributeObserver.SDK_STD_ATTR_OBSERVER_VALIDITY:
                         // The new value must be a boolean; it sets visibility on each control
                         // whose validity flag is on.
                         if (_LabelControl != null && _bLabelValidity)
                              _LabelControl.Visible = (bool)varNewValue;
                         if (_ValueControl != null && _bValueValidity)
                              _ValueControl.Visible= (bool)varNewValue;
                         break;
                    case enumSDKStdAttributeObserver.SDK_STD_ATTR_OBSERVER_CURRENT_VALUE:
                         if (_ValueControl != null)
                              _ValueControl.Text = FormatText(varNewValue);
                         break;
                    case enumSDKStdAttributeObserver.SDK_STD_ATTR_OBSERVER_HANDLING:
                         if (_LabelControl != null && _bLabelHandling)
                         {
                              // Only the bit with value 2 matters: for example 3 has it set and
                              // enables the control, while 1 leaves it clear and disables it.
                              if (((int)varNewValue & 2) > 0)
                                   _LabelControl.Enabled = true;
                              else
                                   _LabelControl.Enabled = false;
                         }
                         if (_ValueControl != null && _bValueHandling)
                         {
                              if (((int)varNewValue & 2) > 0)
                                   _ValueControl.Enabled = true;
                              else
                                   _ValueControl.Enabled = false;
                         }
                         break;
               }
          }

          /// <summary>
          /// Label text is applied only to the label control, regardless of the handling or
          /// validity flags.
          /// </summary>
          public override void Update(int hHandle, string bstrCurrentLabel)
          {
               if (_LabelControl != null)
                    _LabelControl.Text = bstrCurrentLabel;
          }

          /// <summary>
          /// Override to change how the current value is shown in the value control; the default
          /// uses the value's ToString.
          /// </summary>
          public virtual string FormatText(object varNewValue)
          {
               return varNewValue.ToString();
          }
     }
}
