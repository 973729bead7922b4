/*
 * Holds one named, typed variable (string, byte, float, int, ushort or short) whose type is fixed
 * at construction from the runtime type of the initial value, and lets callers read and write it
 * in several forms while notifying subscribers. Every constructor goes through Initialize, which
 * picks DataType, stores the value in the matching backing field and calls SetRange, so Ranges is
 * a two-slot array unless conversion fails. Writers (Value, SetValue, the typed setters,
 * WriteBinaryData) convert into the active field and then invoke the registered delegates in a
 * fixed order, while InitValue writes without notifying. ValidateValue combines Validity,
 * Handling, ValidEnums and Ranges into one yes/no check, and PadString applies fixed-width rules
 * to string values on every write.
 */
using System;
using GenericBase.BusinessObject;
using GenericBase.BaseClasses;

namespace GenericBase.DataBase
{
	/// <summary>
	/// The value is kept in exactly one of six typed backing fields, chosen by DataType; the other
	/// five stay at their defaults and are ignored, because every reader switches on DataType.
	/// </summary>
	public class CWGenericDataType : ICWBinaryObject
	{

		/// <summary>
		/// The shorter constructors fill in defaults: read-write handling, valid, local kind, no
		/// range bounds, persistence by value and not exported.
		/// </summary>
		public CWGenericDataType( string NewName, object NewValue, string NewUnit )
		{
			Initialize( NewName, NewValue, NewUnit, HANDLING.READWRITE, true, KIND.LOCAL  ,null ,null,PERSISTENT.VALUE ,false);
		}

		public CWGenericDataType( string NewName, object NewValue, string NewUnit, PERSISTENT persistentType )
		{
			Initialize( NewName, NewValue, NewUnit, HANDLING.READWRITE, true, KIND.LOCAL  ,null ,null, persistentType,false);
		}

		public CWGenericDataType( string NewName, object NewValue, string NewUnit, object LowerRange, object UpperRange, PERSISTENT persistentType )
		{
			Initialize( NewName, NewValue, NewUnit, HANDLING.READWRITE, true, KIND.LOCAL ,LowerRange,UpperRange, persistentType, false);
		}

		public CWGenericDataType( string NewName, object NewValue, string NewUnit, HANDLING NewHandling, bool NewValidity, PERSISTENT persistentType )
		{
			Initialize( NewName, NewValue, NewUnit, NewHandling, NewValidity, KIND.LOCAL  ,null ,null, persistentType,false);
		}

		public CWGenericDataType( string NewName, object NewValue, string NewUnit, HANDLING NewHandling, bool NewValidity, KIND kind, object LowerRange, object UpperRange, PERSISTENT persistentType )
		{
			Initialize( NewName, NewValue, NewUnit, NewHandling, NewValidity,kind, LowerRange,UpperRange, persistentType, false);
		}

		/// <summary>
		/// Copies name, value, unit, handling, validity, kind, persistence and export flag;
		/// ValidEnums, ScalingFactor, padding settings, icon index, ID, status, availability and
		/// all subscribers are not carried over and start at their defaults.
		/// </summary>
		public CWGenericDataType( CWGenericDataType data )
		{
			Initialize( data.Name, data.Value, data.Unit, data.Handling, data.Validity, data.Kind, null, null, data.MakePersistent, data.ExportVariable);
			// Initialize has already set both bounds to null; the source's bounds are applied here
			// when it has a Ranges array, which it lacks only after a failed SetRange.
			if (data.Ranges != null)					
				SetRange( data.Ranges[0], data.Ranges[1] );

		}

		/// <summary>
		/// Type detection compares the exact runtime type, so a long, double or boxed enum is
		/// rejected with an exception, and a null NewValue fails on GetType before any field is
		/// set.
		/// </summary>
		private void Initialize( string NewName, object NewValue, string NewUnit, HANDLING NewHandling, bool NewValidity, KIND kind, object LowerRange, object UpperRange, PERSISTENT persistentType,bool bExport)
		{
			// Bestimme Datentyp und speichere Wert ab
			if( NewValue.GetType() == System.Type.GetType( "System.String" ) )
			{
				this.DataType = DATATYPES.TYPE_STRING;
				// PaddingSize is still zero here, so PadString returns the string unchanged;
				// padding only takes effect after SetPaddingInformation.
				m_String = PadString ((string)NewValue);
			}
			else if( NewValue.GetType() == System.Type.GetType( "System.Byte" ) )
			{
				this.DataType = DATATYPES.TYPE_BYTE;
				m_Byte = (byte)NewValue;
			}
			else if( NewValue.GetType() == System.Type.GetType( "System.Single" ) )
			{
				this.DataType = DATATYPES.TYPE_FLOAT;
				m_Float = (float)NewValue;
			}
			else if( NewValue.GetType() == System.Type.GetType( "System.Int32" ) )
			{
				this.DataType = DATATYPES.TYPE_INT;
				m_Int = (int)NewValue;
			}
			else if( NewValue.GetType() == System.Type.GetType( "System.UInt16" ) )
			{
				this.DataType = DATATYPES.TYPE_USHORT;
				m_UShort = (ushort)NewValue;
			}
			else if( NewValue.GetType() == System.Type.GetType( "System.Int16" ) )
			{
				this.DataType = DATATYPES.TYPE_SHORT;
				m_Short = (short)NewValue;
			}
			else
			{
				throw new System.Exception( "DataType not recognized" );
			}
			// DefaultValue keeps the boxed object passed in, not the converted field, so later
			// writes and padding never change it.
			this.DefaultValue = NewValue;
			this.Name = NewName;
			m_Unit = NewUnit;
			m_Status = OBJECT_STATUS.BLANK;
			m_Handling = NewHandling;
			m_Validity = NewValidity;
			this.MakePersistent = persistentType;
			this.ExportVariable = bExport;
			this.Kind = kind;
			// The icon index is set on the field directly, so no icon subscriber is notified
			// during construction.
			_IconIndex = 5;
			if ((LowerRange != null) || (UpperRange != null))
			{
				SetRange(LowerRange,UpperRange);				
			}
			else
				SetRange(null,null); //wird gebraucht, weil die Ranges in einem Objektarray enthalten sind.
		}

		/// <summary>
		/// Defines a continuous enumerator range from iStart to iEnd starting at iStart - e.g. 1 - 6
		/// </summary>
		public bool SetValidEnumRange(int iStart, int iEnd)
		{
			// Requires iEnd strictly greater than iStart; equal or reversed bounds return false
			// and leave ValidEnums unchanged. For (1, 6) the array gets 6-1+1 = 6 slots holding 1
			// to 6, and assigning it through the property notifies ValidEnums subscribers.
			bool bRet= false;
			if (iEnd>iStart)
			{
				int[] indices = new int[iEnd-iStart+1];
				int newindex = iStart;
				for (int i=0;i<=(iEnd-iStart);i++)
				{
					indices[i]=newindex++;
				}
				ValidEnums = indices;
				bRet = true;
			}
			return (bRet);
		}
		
		/// <summary>
		/// Define valid enumerators for numeric values
		/// </summary>
		public bool SetValidEnums(params int[] iIndices)
		{
			// Calling with no arguments stores an empty array, which makes ValidateValue reject
			// every integral value, whereas passing null clears the list so any value passes the
			// enum check. The result is always true.
			ValidEnums = iIndices;
			return (true);
		}

		int[] m_ValidEnums;
		public int[] ValidEnums
		{
			get
			{
				return (m_ValidEnums);
			}
			set
			{
				// Subscribers receive the same array instance that is stored, and are notified on
				// every assignment even if the contents are unchanged.
				m_ValidEnums = value;
				if (m_ValidEnumsDelegates != null)
					m_ValidEnumsDelegates(value);
			}
		}

        /// <summary>
        /// Set only by Initialize.
        /// </summary>
        public KIND Kind { get; private set; }

		int _IconIndex;
		public int IconIndex
		{
			get
			{
				return (_IconIndex);
			}
			set
			{
				// Unlike Initialize, this setter notifies icon subscribers.
				_IconIndex = value;
				if (m_IconDelegates != null) 
					m_IconDelegates(value);		
			}
		}
	
	

		public object CustomInfo { get; set; }

		/// <summary>
		/// Being a plain settable delegate property, assigning it replaces any previous handler
		/// instead of combining; it is invoked after the value subscribers on each write and by
		/// UpdateGUI.
		/// </summary>
		public ValueChanged  ValueGUIDelegates {get;set; } 



		#region Events

			/// <summary>
			/// Each field holds a multicast delegate combined by its Add method and reduced by its
			/// Remove method; removing a handler that was never added leaves the list unchanged. A
			/// null field means no subscribers, and every invocation site checks for that first.
			/// </summary>
			ObjectChanged        m_Delegates;
			HandlingChanged      m_HandlingDelegates;
			ValidityChanged      m_ValidityDelegates;
			AvailableChanged     m_AvailableDelegates;
			UnitChanged          m_UnitDelegates;
			StatusChanged        m_StatusDelegates;
			ValueChanged         m_ValueDelegates;
			RangeChanged         m_RangeDelegates;
			ValidEnumsChanged    m_ValidEnumsDelegates;
			IconChanged			m_IconDelegates;

			public void AddDelegate( ObjectChanged Delegates )
			{
				m_Delegates += Delegates;
			}
			public void RemoveDelegate( ObjectChanged Delegates )
			{
				m_Delegates -= Delegates;
			}

			public void AddHandlingDelegate( HandlingChanged Delegates )
			{
				m_HandlingDelegates += Delegates;
			}
			public void RemoveHandlingDelegate( HandlingChanged Delegates )
			{
				m_HandlingDelegates -= Delegates;
			}

			public void AddValidityDelegate( ValidityChanged Delegates )
			{
				m_ValidityDelegates += Delegates;
			}
			public void RemoveValidityDelegate( ValidityChanged Delegates )
			{
				m_ValidityDelegates -= Delegates;
			}

			public void AddAvailableDelegate( AvailableChanged Delegates )
			{
				m_AvailableDelegates += Delegates;
			}
			public void RemoveAvailableDelegate( AvailableChanged Delegates )
			{
				m_AvailableDelegates -= Delegates;
			}

			public void AddUnitDelegate( UnitChanged Delegates )
			{
				m_UnitDelegates += Delegates;
			}
			public void RemoveUnitDelegate( UnitChanged Delegates )
			{
				m_UnitDelegates -= Delegates;
			}

			public void AddStatusDelegate( StatusChanged Delegates )
			{
				m_StatusDelegates += Delegates;
			}
			public void RemoveStatusDelegate( StatusChanged Delegates )
			{
				m_StatusDelegates -= Delegates;
			}

			public void AddValueDelegate( ValueChanged Delegates )
			{
				m_ValueDelegates += Delegates;
			}
			public void RemoveValueDelegate( ValueChanged Delegates )
			{
				m_ValueDelegates -= Delegates;
			}

			public void AddRangeDelegate( RangeChanged Delegates )
			{
				m_RangeDelegates += Delegates;
			}
			public void RemoveRangeDelegate( RangeChanged Delegates )
			{
				m_RangeDelegates -= Delegates;
			}

			public void AddValidEnumsDelegate( ValidEnumsChanged Delegates )
			{
				m_ValidEnumsDelegates += Delegates;
			}
			public void RemoveValidEnumsDelegate( ValidEnumsChanged Delegates )
			{
				m_ValidEnumsDelegates -= Delegates;
			}

			public void AddIconDelegate( IconChanged Delegates )
			{
				m_IconDelegates += Delegates;
			}
			public void RemoveIconDelegate( IconChanged Delegates )
			{
				m_IconDelegates -= Delegates;
			}

		#endregion Events

		#region Properties

			string m_String;
			byte m_Byte;
			ushort m_UShort;
			short m_Short;
			int m_Int;
			float m_Float;
			string m_Unit;
			/// <summary>
			/// Status starts as BLANK in Initialize and changes only through the Status setter;
			/// Value and SetValue report it to status subscribers without changing it.
			/// </summary>
			OBJECT_STATUS m_Status;
			HANDLING m_Handling;
			bool m_Validity;

			public int ID { get; private set; }

			/// <summary>
			/// Internal, so only this assembly assigns the ID; no subscriber is notified.
			/// </summary>
			internal void SetID( int NewID )
			{
				ID = NewID;
			}


			public DATASET DataSet { get; private set; }

			/// <summary>
			/// Write-only internal counterpart to DataSet, letting the owning assembly attach this
			/// variable to a dataset while outside code can only read it.
			/// </summary>
			internal DATASET SetDataSet
			{
				set
				{
					this.DataSet = value;
				}
			}

			/// <summary>
			/// Starts as a space; SetPaddingInformation is the only way to change it.
			/// </summary>
			public char PaddingChar { get; private set; } = ' ';       // Character used for padding

			public string Name { get; private set; }

			public DATATYPES DataType { get; private set; }

			public object DefaultValue { get; private set; }

			public object Value
			{
				get
				{
					// Returns the active field boxed in its own type, so callers must unbox with
					// the exact type, e.g. (ushort)Value for a TYPE_USHORT variable.
					switch( this.DataType )
					{
						case DATATYPES.TYPE_BYTE:
							return m_Byte;
						case DATATYPES.TYPE_USHORT:
							return m_UShort;
						case DATATYPES.TYPE_SHORT:
							return m_Short;
						case DATATYPES.TYPE_INT:
							return m_Int;
						case DATATYPES.TYPE_FLOAT:
							return m_Float;
						case DATATYPES.TYPE_STRING:
							return m_String;
						default:
							throw new System.Exception( "DataType not recognized" );
					}
				}
				set
				{
					// Converts with System.Convert, so any convertible input is accepted: a string
					// such as "12" is parsed, out-of-range input such as 300 for a byte throws
					// OverflowException before the field changes, and fractions round to the
					// nearest even on ties, so 2.5 becomes 2 and 3.5 becomes 4.
					switch( this.DataType )
					{
						case DATATYPES.TYPE_BYTE:
							m_Byte = System.Convert.ToByte( value );
							break;
						case DATATYPES.TYPE_USHORT:
							m_UShort = System.Convert.ToUInt16( value );
							break;
						case DATATYPES.TYPE_SHORT:
							m_Short = System.Convert.ToInt16( value );
							break;
						case DATATYPES.TYPE_INT:
							m_Int = System.Convert.ToInt32( value );
							break;
						case DATATYPES.TYPE_FLOAT:
							m_Float = System.Convert.ToSingle( value );
							break;
						case DATATYPES.TYPE_STRING:
							m_String = PadString(System.Convert.ToString( value ));
							break;
						default:
							throw new System.Exception( "DataType not recognized" );
					}
					// Subscribers are notified in a fixed order: whole-object handlers, then value
					// handlers with the typed value, then the GUI handler, then status handlers
					// with the unchanged Status. Available is not touched here, unlike SetValue
					// and the typed setters.
					if( m_Delegates != null ) m_Delegates( this );

					if( m_ValueDelegates != null )
					{
						switch( this.DataType )
						{
							case DATATYPES.TYPE_BYTE:
								m_ValueDelegates( m_Byte );
								break;
							case DATATYPES.TYPE_USHORT:
								m_ValueDelegates( m_UShort );
								break;
							case DATATYPES.TYPE_SHORT:
								m_ValueDelegates( m_Short );
								break;
							case DATATYPES.TYPE_INT:
								m_ValueDelegates( m_Int );
								break;
							case DATATYPES.TYPE_FLOAT:
								m_ValueDelegates( m_Float );
								break;
							case DATATYPES.TYPE_STRING:
								m_ValueDelegates( m_String );
								break;
							default:
								break;
						}
					}
					if( ValueGUIDelegates != null )
					{
						switch( this.DataType )
						{
							case DATATYPES.TYPE_BYTE:
								ValueGUIDelegates( m_Byte );
								break;
							case DATATYPES.TYPE_USHORT:
								ValueGUIDelegates( m_UShort );
								break;
							case DATATYPES.TYPE_SHORT:
								ValueGUIDelegates( m_Short );
								break;
							case DATATYPES.TYPE_INT:
								ValueGUIDelegates( m_Int );
								break;
							case DATATYPES.TYPE_FLOAT:
								ValueGUIDelegates( m_Float );
								break;
							case DATATYPES.TYPE_STRING:
								ValueGUIDelegates( m_String );
								break;
							default:
								break;
						}
					}
					if( m_StatusDelegates != null ) m_StatusDelegates( this.Status );
				}
			}


			/// <summary>
			/// This will scale a value by a ScalingFactor if it is defined, otherwise this will return the unconverted value
			/// </summary>
			public object ScaledValue
			{
				get
				{
					// With a factor set, every numeric type is returned as a boxed float, so the
					// runtime type differs from Value; e.g. an int of 250 with a factor of 0.5
					// gives 125f. Strings are never scaled.
					if (_ScalingFactor==null)
					{
						switch( this.DataType )
						{
							case DATATYPES.TYPE_BYTE:
								return m_Byte;
							case DATATYPES.TYPE_USHORT:
								return m_UShort;
							case DATATYPES.TYPE_SHORT:
								return m_Short;
							case DATATYPES.TYPE_INT:
								return m_Int;
							case DATATYPES.TYPE_FLOAT:
								return m_Float;
							case DATATYPES.TYPE_STRING:
								return m_String;
							default:
								throw new System.Exception( "DataType not recognized" );
						}
					}
					else
					{
						switch( this.DataType )
						{
							case DATATYPES.TYPE_BYTE:
								// The factor goes through Convert.ToSingle on every read, so it
								// may be stored as any convertible value rather than only a float.
								return m_Byte*System.Convert.ToSingle(_ScalingFactor);
							case DATATYPES.TYPE_USHORT:
								return m_UShort*System.Convert.ToSingle(_ScalingFactor);
							case DATATYPES.TYPE_SHORT:
								return m_Short*System.Convert.ToSingle(_ScalingFactor);
							case DATATYPES.TYPE_INT:
								return m_Int*System.Convert.ToSingle(_ScalingFactor);
							case DATATYPES.TYPE_FLOAT:
								return m_Float*System.Convert.ToSingle(_ScalingFactor);
							case DATATYPES.TYPE_STRING:
								return m_String;
							default:
								throw new System.Exception( "DataType not recognized" );
						}
					}
				}
			}


			/// <summary>
			/// Same conversion and notification sequence as the Value setter, then sets Available
			/// from bAvailable as the last step, so availability subscribers fire after all value
			/// subscribers.
			/// </summary>
			public void SetValue( object newValue, bool bAvailable)
			{
			    switch( this.DataType )
			    {
				    case DATATYPES.TYPE_BYTE:
					    m_Byte = System.Convert.ToByte( newValue );
					    break;
				    case DATATYPES.TYPE_USHORT:
					    m_UShort = System.Convert.ToUInt16( newValue );
					    break;
				    case DATATYPES.TYPE_SHORT:
					    m_Short = System.Convert.ToInt16( newValue );
					    break;
				    case DATATYPES.TYPE_INT:
					    m_Int = System.Convert.ToInt32( newValue );
					    break;
				    case DATATYPES.TYPE_FLOAT:
					    m_Float = System.Convert.ToSingle( newValue );
					    break;
				    case DATATYPES.TYPE_STRING:
					    m_String = PadString (System.Convert.ToString( newValue));
					    break;
				    default:
					    throw new System.Exception( "DataType not recognized" );
			    }
			    if( m_Delegates != null ) m_Delegates( this );

			    if( m_ValueDelegates != null )
			    {
				    switch( this.DataType )
				    {
					    case DATATYPES.TYPE_BYTE:
						    m_ValueDelegates( m_Byte );
						    break;
					    case DATATYPES.TYPE_USHORT:
						    m_ValueDelegates( m_UShort );
						    break;
					    case DATATYPES.TYPE_SHORT:
						    m_ValueDelegates( m_Short );
						    break;
					    case DATATYPES.TYPE_INT:
						    m_ValueDelegates( m_Int );
						    break;
					    case DATATYPES.TYPE_FLOAT:
						    m_ValueDelegates( m_Float );
						    break;
					    case DATATYPES.TYPE_STRING:
						    m_ValueDelegates( m_String );
						    break;
					    default:
						    break;
				    }
			    }
			    if( ValueGUIDelegates != null )
			    {
				    switch( this.DataType )
				    {
					    case DATATYPES.TYPE_BYTE:
						    ValueGUIDelegates( m_Byte );
						    break;
					    case DATATYPES.TYPE_USHORT:
						    ValueGUIDelegates( m_UShort );
						    break;
					    case DATATYPES.TYPE_SHORT:
						    ValueGUIDelegates( m_Short );
						    break;
					    case DATATYPES.TYPE_INT:
						    ValueGUIDelegates( m_Int );
						    break;
					    case DATATYPES.TYPE_FLOAT:
						    ValueGUIDelegates( m_Float );
						    break;
					    case DATATYPES.TYPE_STRING:
						    ValueGUIDelegates( m_String );
						    break;
					    default:
						    break;
				    }
			    }
			    if( m_StatusDelegates != null ) m_StatusDelegates( this.Status );
			    Available = bAvailable;
			}
			/// <summary>
			/// Sets the value to an initialization value without notifying any delegates
			/// </summary>
			public object InitValue
			{
				set
				{
					// Write-only; Available and Status stay as they are, and strings are still
					// padded.
					switch( this.DataType )
					{
						case DATATYPES.TYPE_BYTE:
							m_Byte = System.Convert.ToByte( value );
							break;
						case DATATYPES.TYPE_USHORT:
							m_UShort = System.Convert.ToUInt16( value );
							break;
						case DATATYPES.TYPE_SHORT:
							m_Short = System.Convert.ToInt16( value );
							break;
						case DATATYPES.TYPE_INT:
							m_Int = System.Convert.ToInt32( value );
							break;
						case DATATYPES.TYPE_FLOAT:
							m_Float = System.Convert.ToSingle( value );
							break;
						case DATATYPES.TYPE_STRING:
							m_String = PadString (System.Convert.ToString( value));
							break;
						default:
							throw new System.Exception( "DataType not recognized" );
					}
				}
			}
			

            public string String
			{
				get
				{
					// Numeric types are formatted with Convert.ToString, which uses the current
					// culture, so a float 1.5 may read as "1,5" on some systems.
					switch( this.DataType )
					{
						case DATATYPES.TYPE_STRING:
							return m_String;
						case DATATYPES.TYPE_BYTE:
							return System.Convert.ToString( m_Byte );
						case DATATYPES.TYPE_USHORT:
							return System.Convert.ToString( m_UShort );
						case DATATYPES.TYPE_SHORT:
							return System.Convert.ToString( m_Short);
						case DATATYPES.TYPE_INT:
							return System.Convert.ToString( m_Int);
						case DATATYPES.TYPE_FLOAT:
							return System.Convert.ToString( m_Float );
						default:
							throw new System.Exception( "Value is not of type String or not Convertable to String" );
					}
				}
				set
				{
					// Only string variables accept this setter; it re-pads, notifies object, value
					// and GUI subscribers but not status ones, and then marks the variable
					// unavailable.
					if( this.DataType == DATATYPES.TYPE_STRING )
					{
						m_String = PadString (value);
						if( m_Delegates != null ) m_Delegates( this );
						if( m_ValueDelegates != null ) m_ValueDelegates( m_String );
						if( ValueGUIDelegates != null ) ValueGUIDelegates( m_String );
						Available = false;
					}
					else
					{
						throw new System.Exception( "Value is not of type String" );
					}
				}
			}

			public byte Byte
			{
				get
				{
					// Narrowing conversions throw OverflowException when the stored value does not
					// fit, e.g. an int of 256 or a short of -1; float and string variables are
					// rejected outright.
					switch( this.DataType )
					{
						case DATATYPES.TYPE_BYTE:
							return m_Byte;
						case DATATYPES.TYPE_USHORT:
							return System.Convert.ToByte( m_UShort );
						case DATATYPES.TYPE_SHORT:
							return System.Convert.ToByte( m_Short );
						case DATATYPES.TYPE_INT:
							return System.Convert.ToByte( m_Int );
						default:
							throw new System.Exception( "Value is not of type Byte or not convertable to byte" );
					}
				}
				set
				{
					// The byte is widened into whichever integral field is active, so setting 200
					// on an int variable stores 200 in m_Int; once a branch succeeds, Available is
					// set to false after the notifications.
					if (DataType == DATATYPES.TYPE_BYTE)
					{
						m_Byte = System.Convert.ToByte( value );
						if( m_Delegates != null ) m_Delegates( this );
						if( m_ValueDelegates != null ) m_ValueDelegates( m_Byte );
						if( ValueGUIDelegates != null ) ValueGUIDelegates( m_Byte );
					}
					else if (DataType == DATATYPES.TYPE_USHORT)
					{
						m_UShort = System.Convert.ToUInt16( value );
						if( m_Delegates != null ) m_Delegates( this );
						if( m_ValueDelegates != null ) m_ValueDelegates( m_UShort );
						if( ValueGUIDelegates != null ) ValueGUIDelegates( m_UShort );
					}
					else if (DataType == DATATYPES.TYPE_SHORT)
					{
						m_Short = System.Convert.ToInt16( value );
						if( m_Delegates != null ) m_Delegates( this );
						if( m_ValueDelegates != null ) m_ValueDelegates( m_Short );
						if( ValueGUIDelegates != null ) ValueGUIDelegates( m_Short );
					}
					else if (DataType == DATATYPES.TYPE_INT)
					{
						m_Int = System.Convert.ToInt32( value );
						if( m_Delegates != null ) m_Delegates( this );
						if( m_ValueDelegates != null ) m_ValueDelegates( m_Int );
						if( ValueGUIDelegates != null ) ValueGUIDelegates( m_Int );
					}
					else
					{
						throw new System.Exception( "Value is not of type Byte or Int" );
					}
					Available = false;
				}
			}

			public ushort UShort
			{
				get
				{
					// A string variable is parsed, and any parse or overflow failure is replaced
					// by a plain Exception with its own message; for the numeric branches,
					// negative values or ints above 65535 throw OverflowException from Convert
					// directly.
					if( DataType == DATATYPES.TYPE_USHORT )
					{
						return m_UShort;
					}
					else if( DataType == DATATYPES.TYPE_SHORT )
					{
						return System.Convert.ToUInt16( m_Short );
					}
					else if( DataType == DATATYPES.TYPE_INT )
					{
						return System.Convert.ToUInt16( m_Int );
					}
					else if( DataType == DATATYPES.TYPE_BYTE )
					{
						return System.Convert.ToUInt16( m_Byte );
					}
					else if( DataType == DATATYPES.TYPE_STRING )
					{
						try
						{
							return System.Convert.ToUInt16( m_String );
						}
						catch
						{
							throw new System.Exception( "Value is not convertable to ushort" );
						}
					}
					else
					{
						throw new System.Exception( "Value is not of type UShort, Int, Byte or String" );
					}
				}
				set
				{
					// Converting into a short throws OverflowException above 32767, e.g. 40000;
					// string and float variables throw, and Available becomes false only when a
					// branch succeeds.
					if( DataType == DATATYPES.TYPE_USHORT )
					{
						m_UShort = value;
						if( m_Delegates != null ) m_Delegates( this );
						if( m_ValueDelegates != null ) m_ValueDelegates( m_UShort );
						if( ValueGUIDelegates != null ) ValueGUIDelegates( m_UShort );
					}
					else if( DataType == DATATYPES.TYPE_SHORT )
					{
						m_Short = System.Convert.ToInt16( value );
						if( m_Delegates != null ) m_Delegates( this );
						if( m_ValueDelegates != null ) m_ValueDelegates( m_Short );
						if( ValueGUIDelegates != null ) ValueGUIDelegates( m_Short );
					}
					else if( DataType == DATATYPES.TYPE_INT )
					{
						m_Int = System.Convert.ToInt32( value );
						if( m_Delegates != null ) m_Delegates( this );
						if( m_ValueDelegates != null ) m_ValueDelegates( m_Int );
						if( ValueGUIDelegates != null ) ValueGUIDelegates( m_Int );
					}
					else if( DataType == DATATYPES.TYPE_BYTE )
					{
						m_Byte = System.Convert.ToByte( value );
						if( m_Delegates != null ) m_Delegates( this );
						if( m_ValueDelegates != null ) m_ValueDelegates( m_Byte );
						if( ValueGUIDelegates != null ) ValueGUIDelegates( m_Byte );
					}
					else
					{
						throw new System.Exception( "Value is not of type Int or Byte" );
					}
					Available = false;
				}
			}

            public short Short
			{
				get
				{
					// A ushort above 32767 cannot be read through this getter and throws
					// OverflowException; string values are parsed as in UShort.
					if( DataType == DATATYPES.TYPE_USHORT )
					{
						return System.Convert.ToInt16( m_UShort );
					}
					else if( DataType == DATATYPES.TYPE_SHORT )
					{
						return m_Short;
					}
					else if( DataType == DATATYPES.TYPE_INT )
					{
						return System.Convert.ToInt16( m_Int );
					}
					else if( DataType == DATATYPES.TYPE_BYTE )
					{
						return System.Convert.ToInt16( m_Byte );
					}
					else if( DataType == DATATYPES.TYPE_STRING )
					{
						try
						{
							return System.Convert.ToInt16( m_String );
						}
						catch
						{
							throw new System.Exception( "Value is not convertable to short" );
						}
					}
					else
					{
						throw new System.Exception( "Value is not of type UShort, Short, Int, Byte or String" );
					}
				}
				set
				{
					// Negative values throw OverflowException for ushort and byte variables, e.g.
					// -1, while the int branch accepts every short.
					if( DataType == DATATYPES.TYPE_USHORT )
					{
						m_UShort = System.Convert.ToUInt16( value );
						if( m_Delegates != null ) m_Delegates( this );
						if( m_ValueDelegates != null ) m_ValueDelegates( m_UShort );
						if( ValueGUIDelegates != null ) ValueGUIDelegates( m_UShort );
					}
					else if( DataType == DATATYPES.TYPE_SHORT )
					{
						m_Short = System.Convert.ToInt16( value );
						if( m_Delegates != null ) m_Delegates( this );
						if( m_ValueDelegates != null ) m_ValueDelegates( m_Short );
						if( ValueGUIDelegates != null ) ValueGUIDelegates( m_Short );
					}
					else if( DataType == DATATYPES.TYPE_INT )
					{
						m_Int = System.Convert.ToInt32( value );
						if( m_Delegates != null ) m_Delegates( this );
						if( m_ValueDelegates != null ) m_ValueDelegates( m_Int );
						if( ValueGUIDelegates != null ) ValueGUIDelegates( m_Int );
					}
					else if( DataType == DATATYPES.TYPE_BYTE )
					{
						m_Byte = System.Convert.ToByte( value );
						if( m_Delegates != null ) m_Delegates( this );
						if( m_ValueDelegates != null ) m_ValueDelegates( m_Byte );
						if( ValueGUIDelegates != null ) ValueGUIDelegates( m_Byte );
					}
					else
					{
						throw new System.Exception( "Value is not of type Int or Byte" );
					}
					Available = false;
				}
			}

			public int Int
			{
				get
				{
					// Widening from the integral types always succeeds; only the string branch can
					// fail, e.g. "12" gives 12 while "abc" or "1e3" throws.
					if( DataType == DATATYPES.TYPE_INT )
					{
						return m_Int;
					}
					else if( DataType == DATATYPES.TYPE_USHORT )
					{
						return System.Convert.ToInt32( m_UShort );
					}
					else if( DataType == DATATYPES.TYPE_SHORT )
					{
						return System.Convert.ToInt32( m_Short );
					}
					else if( DataType == DATATYPES.TYPE_BYTE )
					{
						return System.Convert.ToInt32( m_Byte );
					}
					else if( DataType == DATATYPES.TYPE_STRING )
					{
						try
						{
							return System.Convert.ToInt32( m_String );
						}
						catch
						{
							throw new System.Exception( "Value is not convertable to int" );
						}
					}
					else
					{
						throw new System.Exception( "Value is not of type Int, Byte or String" );
					}
				}
				set
				{
               
					// Only the int branch stores without conversion; narrower types throw
					// OverflowException for values they cannot hold, e.g. 70000 for a ushort
					// variable.
					if( DataType == DATATYPES.TYPE_INT )
					{
						m_Int = value;
						if( m_Delegates != null ) m_Delegates( this );
						if( m_ValueDelegates != null ) m_ValueDelegates( m_Int );
						if( ValueGUIDelegates != null ) ValueGUIDelegates( m_Int );
					}
					else if( DataType == DATATYPES.TYPE_USHORT )
					{
						m_UShort = System.Convert.ToUInt16( value );
						if( m_Delegates != null ) m_Delegates( this );
						if( m_ValueDelegates != null ) m_ValueDelegates( m_UShort );
						if( ValueGUIDelegates != null ) ValueGUIDelegates( m_UShort );
					}
					else if( DataType == DATATYPES.TYPE_SHORT )
					{
						m_Short = System.Convert.ToInt16( value );
						if( m_Delegates != null ) m_Delegates( this );
						if( m_ValueDelegates != null ) m_ValueDelegates( m_Short );
						if( ValueGUIDelegates != null ) ValueGUIDelegates( m_Short );
					}
					else if( DataType == DATATYPES.TYPE_BYTE )
					{
						m_Byte = System.Convert.ToByte( value );
						if( m_Delegates != null ) m_Delegates( this );
						if( m_ValueDelegates != null ) m_ValueDelegates( m_Byte );
						if( ValueGUIDelegates != null ) ValueGUIDelegates( m_Byte );
					}
					else
					{
						throw new System.Exception( "Value is not of type Int or Byte" );
					}
					Available = false;
				}
			}

			public float Float
			{
				get
				{
					// No conversion to or from other types is offered; any non-float variable
					// throws.
					if( DataType != DATATYPES.TYPE_FLOAT ) 
					{
						throw new System.Exception( "Value is not of type Float" );
					}
					return m_Float;
				}
				set
				{
					if( DataType == DATATYPES.TYPE_FLOAT )
					{
						m_Float = value;
						if( m_Delegates != null ) m_Delegates( this );
						if( m_ValueDelegates != null ) m_ValueDelegates( m_Float );
						if( ValueGUIDelegates != null ) ValueGUIDelegates( m_Float );
					}
					else
					{
						throw new System.Exception( "Value is not of type Float" );
					}
					Available = false;
				}
			}

			public string Unit
			{
				get
				{
					return m_Unit;
				}
				set
				{
					// This setter and those of Status, Handling, Validity and Available notify
					// their subscribers on every assignment, even when the new value equals the
					// old one.
					m_Unit = value;
					if( m_UnitDelegates != null ) m_UnitDelegates( value );
				}
			}

			public OBJECT_STATUS Status
			{
				get
				{
					return m_Status;
				}
				set
				{
					m_Status = value;
					if( m_StatusDelegates != null ) m_StatusDelegates( value );
				}
			}

			public HANDLING Handling
			{
				get
				{
					return m_Handling;
				}
				set
				{
					m_Handling = value;
					if( m_HandlingDelegates != null ) m_HandlingDelegates( value );
				}
			}

			public bool Validity
			{
				get
				{
					return m_Validity;
				}
				set
				{
					m_Validity = value;
					if( m_ValidityDelegates != null ) m_ValidityDelegates( value );
				}
			}

			/// <summary>
			/// Starts false; besides direct assignment it is changed by SetValue, WriteBinaryData
			/// and the typed setters.
			/// </summary>
			bool _bAvailable;
			public bool Available
			{
				get
				{
					return _bAvailable;
				}
				set
				{
					_bAvailable = value;
					if( m_AvailableDelegates != null ) m_AvailableDelegates( value );
				}
			}

			/// <summary>
			/// Carried through the copy constructor; no logic here reads it.
			/// </summary>
			public PERSISTENT MakePersistent { get; set; }

			/// <summary>
			/// Zero means no padding; set together with PaddingChar by SetPaddingInformation.
			/// </summary>
			public int PaddingSize { get; private set; }
 
			/// <summary>
			/// False after the value constructors; only the copy constructor takes it from the
			/// source.
			/// </summary>
			public bool ExportVariable { get; set; }
		#endregion Properties

		#region Range Methods

			public void SetRange( object lower, object upper )		
			{
				// A new two-slot array replaces the old one on each call, so an array handed
				// earlier to range subscribers keeps its old bounds. Each non-null bound is
				// converted to the storage type, and a null bound stays null, meaning open on that
				// side.
				this.Ranges = new object[2];
				try
				{
					if(lower==null)Ranges[0] = null;
					if(upper==null)Ranges[1] = null;

					switch( this.DataType )
					{
						case DATATYPES.TYPE_BYTE:
							if(lower!=null)Ranges[0] = System.Convert.ToByte(lower);
							if(upper!=null)Ranges[1] = System.Convert.ToByte(upper);
							break;
						case DATATYPES.TYPE_INT:
							if(lower!=null)Ranges[0] = System.Convert.ToInt32(lower);
							if(upper!=null)Ranges[1] = System.Convert.ToInt32(upper);
							break;
						case DATATYPES.TYPE_USHORT:
							if(lower!=null)Ranges[0] = System.Convert.ToUInt16(lower);
							if(upper!=null)Ranges[1] = System.Convert.ToUInt16(upper);
							break;
						case DATATYPES.TYPE_SHORT:
							if(lower!=null)Ranges[0] = System.Convert.ToInt16(lower);
							if(upper!=null)Ranges[1] = System.Convert.ToInt16(upper);
							break;
						case DATATYPES.TYPE_FLOAT:
							if(lower!=null)Ranges[0] = System.Convert.ToSingle(lower);
							if(upper!=null)Ranges[1] = System.Convert.ToSingle(upper);
							break;
						case DATATYPES.TYPE_STRING:
							// For string variables the bounds are length limits, stored as ushort
							// and compared against the string length by ValidateValue.
							if(lower!=null)Ranges[0] = System.Convert.ToUInt16(lower);
							if(upper!=null)Ranges[1] = System.Convert.ToUInt16(upper);
							break;
					}
				}
				catch( System.Exception )
				{
					// Any conversion failure discards both bounds, e.g. SetRange(0, 300) on a byte
					// variable overflows on 300 and leaves Ranges null, which ValidateValue treats
					// as no range; subscribers are then notified with null.
					Ranges = null;
				}
				if( m_RangeDelegates != null ) m_RangeDelegates( Ranges );
			}

			public object[] Ranges { get; private set; }

			object _ScalingFactor;
			public object ScalingFactor
			{
				get
				{
					return _ScalingFactor;
				}
				set
				{
					_ScalingFactor = value;
					// Re-applies the current bounds unchanged, which builds a fresh array and
					// notifies range subscribers; the bounds themselves are never multiplied by
					// the factor.
					SetRange(Ranges[0],Ranges[1]);
				}
			}

		#endregion  Range Methods

		#region Methods
			/// <summary>
			/// Pushes the current value to the GUI handler only, without notifying other
			/// subscribers or touching Available, e.g. to refresh a display just attached.
			/// </summary>
			public void UpdateGUI()
			{
				if( ValueGUIDelegates != null ) 
				{
					switch( this.DataType )
					{
						case DATATYPES.TYPE_BYTE:
							ValueGUIDelegates( m_Byte );
							break;
						case DATATYPES.TYPE_USHORT:
							ValueGUIDelegates( m_UShort );
							break;
						case DATATYPES.TYPE_SHORT:
							ValueGUIDelegates( m_Short );
							break;
						case DATATYPES.TYPE_INT:
							ValueGUIDelegates( m_Int );
							break;
						case DATATYPES.TYPE_FLOAT:
							ValueGUIDelegates( m_Float );
							break;
						case DATATYPES.TYPE_STRING:
							ValueGUIDelegates( m_String );
							break;
						default:
							break;
					}
				}
			}

			/// <summary>
			/// For every handled type the one-argument overload ends with Available set to false by
			/// the typed setter; this overload then overwrites it with bSetAvailable, so
			/// availability subscribers fire twice.
			/// </summary>
			public void WriteBinaryData( byte[] ByteArray, bool bSetAvailable )
			{
				this.WriteBinaryData( ByteArray );
				this.Available = bSetAvailable;
			}

			public void WriteBinaryData( byte[] ByteArray )
			{
				// Byte counts must match the type exactly, and multi-byte values are decoded with
				// BitConverter in the machine's byte order; on a little-endian machine {0x01,
				// 0x02} becomes ushort 513. Each branch writes through the typed property, so
				// subscribers are notified as for any write.
				switch( this.DataType )
				{
					case DATATYPES.TYPE_BYTE:
						if( ByteArray.Length != 1 )
						{
							throw new System.Exception( "Expected 1 byte for Byte value" );
						}
						this.Byte = ByteArray[0];
						break;
					case DATATYPES.TYPE_INT:
						if( ByteArray.Length != 4 )
						{
							throw new System.Exception( "Expected 4 bytes for Int value" );
						}
						this.Int = System.BitConverter.ToInt32( ByteArray, 0 );
						break;
					case DATATYPES.TYPE_USHORT:
						if( ByteArray.Length != 2 )
						{
							throw new System.Exception( "Expected 2 bytes for UShort value" );
						}
						this.UShort = System.BitConverter.ToUInt16( ByteArray, 0 );
						break;
					case DATATYPES.TYPE_SHORT:
						if( ByteArray.Length != 2 )
						{
							throw new System.Exception( "Expected 2 bytes for Short value" );
						}
						this.Short = System.BitConverter.ToInt16( ByteArray, 0 );
						break;
					case DATATYPES.TYPE_FLOAT:
						if( ByteArray.Length != 4 )
						{
							throw new System.Exception( "Expected 4 bytes for Float value" );
						}
						this.Float = System.BitConverter.ToSingle( ByteArray, 0 );
						break;
					case DATATYPES.TYPE_STRING:
						// Each byte becomes one char, matching ReadBinaryData, so {0x41, 0x42} is
						// stored as the text "AB". The String setter pads
						// again, which leaves an already padded value unchanged.
						this.String = PadString (new string( System.Array.ConvertAll( ByteArray, b => (char)b ) ));
						break;
					default:
						break;
				}
			}

			public byte[] ReadBinaryData()
			{
				// Numbers use BitConverter's machine byte order, and a string yields one byte per
				// char, where Convert.ToByte throws OverflowException for any char above 255. An
				// empty string gives an empty array, while a null string leaves ByteArray null and
				// throws.
				byte[] ByteArray = null;
			    switch( this.DataType )
			    {
				    case DATATYPES.TYPE_BYTE:
					    ByteArray = new byte[1];
					    ByteArray[0] = m_Byte;
					    break;
				    case DATATYPES.TYPE_INT:
					    ByteArray = System.BitConverter.GetBytes( m_Int );
					    break;
				    case DATATYPES.TYPE_USHORT:
					    ByteArray = System.BitConverter.GetBytes( m_UShort );
					    break;
				    case DATATYPES.TYPE_SHORT:
					    ByteArray = System.BitConverter.GetBytes( m_Short );
					    break;
				    case DATATYPES.TYPE_FLOAT:
					    ByteArray = System.BitConverter.GetBytes( m_Float );
					    break;
				    case DATATYPES.TYPE_STRING:
					    if( m_String != null )
					    {
						    ByteArray = new byte[m_String.Length];
						    for( int i=0; i<m_String.Length; i++ )
						    {
							    ByteArray[i] = System.Convert.ToByte( m_String[i] );
						    }
					    }
					    break;
			    }
			    if (ByteArray == null)
				    throw new System.Exception( "Conversion failed" );

			    return ByteArray;
		    }

            /// <summary>
            /// True if this var contains a numeric value
            /// </summary>
            public bool IsNumeric
            {
                get
                {
                    // False for strings and any type outside the five numeric ones.
                    switch (this.DataType)
                    {
                        case DATATYPES.TYPE_FLOAT:
                        case DATATYPES.TYPE_BYTE:
                        case DATATYPES.TYPE_INT:
                        case DATATYPES.TYPE_USHORT:
                        case DATATYPES.TYPE_SHORT:
                            return (true);
                        default:
                            return (false);
                    }
                }
            }

			/// <summary>
			/// Set how this string should be padded
			/// </summary>
			public void SetPaddingInformation( int iPaddingSize, char chPaddingChar )
			{
				// The current string is re-padded immediately without notifying subscribers, so
				// shrinking PaddingSize truncates the stored value; a size of zero or less stops
				// further padding but does not restore truncated text.
				if( this.DataType == DATATYPES.TYPE_STRING )
				{
					PaddingChar = chPaddingChar;
					PaddingSize = iPaddingSize;
					m_String = PadString(m_String);
				}
				else
				{
					throw new System.Exception( "Padding information can only be set for Variables of type string");
				}

			}

			/// <summary>
			/// Pad a string according to current Padding rules
			/// </summary>
			string PadString( string strValue)
			{
				string strRetValue=strValue;
				// Applies only to string variables with a positive PaddingSize, turning null into
				// an empty string first; with size 5 and '_', "ab" becomes "ab___" and "abcdefg"
				// becomes "abcde". Otherwise the input, even null, is returned as is.
				if ((this.DataType==DATATYPES.TYPE_STRING && PaddingSize > 0))
				{
					if (strRetValue==null){strRetValue="";}
					if( strRetValue.Length < PaddingSize)
					{
						strRetValue = strRetValue.PadRight(PaddingSize,PaddingChar);
					}
					else if( strRetValue.Length > PaddingSize)
					{
						strRetValue = strRetValue.Substring(0,PaddingSize);
					}
				}
				return(strRetValue);
			}


			/// <summary>
			/// The method reports if the value of this variable meets the validity rule of the variable
			/// </summary>
			public bool ValidateValue(object newValue)
			{
				bool bInRange=false;
				bool bIsValidEnum=false;
				// A variable flagged invalid, or whose handling is neither READWRITE nor
				// WRITEONLY, rejects every value, because both result flags start false.
				if (this.Validity==true)
				{
					if (this.Handling==HANDLING.READWRITE ||
						this.Handling==HANDLING.WRITEONLY)
					{
						switch(this.DataType)
						{
							case DATATYPES.TYPE_BYTE:
							case DATATYPES.TYPE_INT:
							case DATATYPES.TYPE_USHORT:
							case DATATYPES.TYPE_SHORT:
							{
								// This conversion sits outside both try blocks, so a value that
								// cannot become an int, such as "abc", throws instead of returning
								// false.
								int newInt = System.Convert.ToInt32(newValue);
								try
								{
									// A null ValidEnums accepts any integer; otherwise the value
									// must appear in the list. With ValidEnums 1 to 6 and Ranges
									// [2, null], 1 fails the range check, 4 passes, and 7 fails
									// the enum check.
									if (this.ValidEnums != null)
									{
										foreach (int i in this.ValidEnums)
										{
											if (i == newInt)
											{
												bIsValidEnum=true;
											}
										}
									}
									else {bIsValidEnum = true;}
								}
								catch{ bIsValidEnum = false;}

								try
								{
									if (bIsValidEnum && this.Ranges != null)
									{
										// Bounds are read as int and are inclusive, a null bound
										// is open on that side, and a null Ranges from a failed
										// SetRange counts as in range.
										if ((this.Ranges[0]==null || newInt>=System.Convert.ToInt32(this.Ranges[0])) && (this.Ranges[1]==null || newInt<=System.Convert.ToInt32(this.Ranges[1])))
										{
											bInRange = true;
										}
									}
									else {bInRange = true;}
								}
								catch{ bInRange = false;}
								break;
							}
							case DATATYPES.TYPE_FLOAT:
							{
								// Floats skip the enum list entirely and are compared against the
								// float bounds, inclusive at both ends.
								bIsValidEnum = true;
								if (this.Ranges != null)
								{
									float newFloat = System.Convert.ToSingle(newValue);
									if ((this.Ranges[0]==null || newFloat>=System.Convert.ToSingle(this.Ranges[0])) && (this.Ranges[1]==null || newFloat<=System.Convert.ToSingle(this.Ranges[1])))
									{
										bInRange = true;
									}
								}else{bInRange = true;}
								break;
							}

							case DATATYPES.TYPE_STRING:
							{
								bIsValidEnum = true;
								if (this.Ranges != null)
								{
									// The cast requires an actual string and throws otherwise; the
									// check is on length, so bounds [2, 8] accept "abc" and reject
									// "a".
									string newString = (string)newValue;
									if ((this.Ranges[0]==null || newString.Length >= System.Convert.ToInt16(this.Ranges[0])) && (this.Ranges[1]==null || newString.Length <= System.Convert.ToInt16(this.Ranges[1])))
									{
										bInRange = true;
									}
								}else{bInRange = true;}
								break;
							}
							default: 
							{
								break;
							}
						}
					}
				}
				// Both flags must be set; the default branch and any rejected Validity or Handling
				// leave them false.
				return (bInRange && bIsValidEnum);
			}
		#endregion Methods
		
	}
}
