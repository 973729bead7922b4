/*
 * Builds a print menu as a composite node. Child print nodes are collected with AddSubNode, and
 * GetPrintXml appends each child's fragment, in insertion order, inside one DocumentVariables
 * element named after the menu's resource label.
 */
namespace FdtBase.Printing {
    using System.Runtime.InteropServices;
    using System.Collections;
    using GenericBase.BaseClasses;
    using GenericBase.FdtStateMachine;
    using GenericBase.Tracer;

    [ComVisibleAttribute( false )]
    public class PrintMenu : PrintBase {
        protected  ArrayList SubNodes {
            get;
            private set;
        } = new ArrayList();

        public PrintMenu( CWTracer tracer, string variableid ): base( tracer, enumPrintNodeType.Menu,variableid ) { }

        /// <summary>
        /// Lets subclasses reuse the child list and XML output under a different node type.
        /// </summary>
        protected PrintMenu(CWTracer tracer, enumPrintNodeType printnodetype, string variableid) : base(tracer, printnodetype, variableid) {
        }

        /// <summary>
        /// Disposes the children only on explicit disposal, then drops the list in both cases, so
        /// AddSubNode or GetPrintXml after Dispose would throw a NullReferenceException.
        /// </summary>
        protected override bool Dispose( bool disposing ) {
            if ( disposing && SubNodes != null ) {
                for ( int i = 0; i < SubNodes.Count; i++ ) {
                    ((PrintBase)SubNodes[i]).Dispose();
                }
            }
            SubNodes = null;
            return true;
        }

        public void AddSubNode( PrintBase node ) {
            SubNodes.Add( node );
        }

        public override string GetPrintXml(CWBaseDTM dtm) {
            // Looks up the display label for VariableId in the DTM's resources and escapes it for
            // use inside the quoted attribute value.
            string xml = "<DocumentVariables fdt:name=\""+BaseFunctions.XmlEscapeString( dtm.Resource.GetResourceLabel(VariableId) )+"\">";
            for (int i = 0 ; i < SubNodes.Count; i++ ) {
                PrintBase node = (PrintBase)SubNodes[i];
                xml += node.GetPrintXml( dtm );
            }
            xml += "</DocumentVariables>";
            return xml;
        }
    }
}
