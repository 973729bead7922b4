/*
 * Defines the common base for print nodes. Each node carries a variable id, a node type and a
 * dataset, and each subclass turns itself into an XML fragment for a given DTM through
 * GetPrintXml.
 */
namespace FdtBase.Printing {
    using System.Runtime.InteropServices;

    using GenericBase.BaseClasses;
    using GenericBase.FdtStateMachine;
    using GenericBase.Tracer;


    [ComVisibleAttribute( false )]
    public abstract class PrintBase : General.BaseClass {
        protected PrintBase( CWTracer tracer, enumPrintNodeType printnodetype,string variableid) : base( tracer ) {
            VariableId = variableid;
            PrintNodeType = printnodetype;
        }

        /// <summary>
        /// The constructor without a dataset leaves Dataset at OFFLINE.
        /// </summary>
        protected PrintBase( CWTracer tracer , enumPrintNodeType printnodetype , string variableid, DATASET dataset) : this(tracer,printnodetype,variableid)  {
            Dataset = dataset;
        }


        /// <summary>
        /// Holds no resources of its own, so disposal just reports success.
        /// </summary>
        protected override bool Dispose( bool disposing ) {
            return true;
        }
        public string VariableId {
            get;
        }
        public enumPrintNodeType PrintNodeType {
            get;
        }
        public DATASET Dataset {
            get;
        } = DATASET.OFFLINE;

        /// <summary>
        /// Each implementation returns a markup fragment that a parent such as PrintMenu appends to
        /// its own output.
        /// </summary>
        public abstract string GetPrintXml(CWBaseDTM dtm);
    }
}
