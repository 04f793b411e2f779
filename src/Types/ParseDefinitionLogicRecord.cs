/*
 * Stores one logic step of a parse definition: three string operands, a comparison operator, an
 * object string, an ordering number, a record id and a pre-process flag. The fields are exposed
 * through plain properties for XML serialization, and Clone returns an independent copy.
 */
using System;
using System.Xml.Serialization;

namespace WeldeMex.WelleRix.Types
{
    [Serializable]     [XmlRoot(Namespace = "www.catalogtools.example")]
    public class ParseDefinitionLogicRecord
    {
        private string _logicA;
        private CompareOperatorTypes parseCompareType;
        private string _logicB;
        private string _logicC;

        private string _object;
        private int _sequenceID;
        private int _parseDefinitionLogicRecordID;
        private Boolean _preProcess;

        public ParseDefinitionLogicRecord()
        {
            _sequenceID = 0;     // Initial at 0 for User Interface target
        }

        public bool PreProcess
        {
            get { return _preProcess; }
            set { _preProcess = value; }
        }

        public int ParseDefinitionLogicRecordID
        {
            get { return _parseDefinitionLogicRecordID; }
            set { _parseDefinitionLogicRecordID = value; }
        }

        /// <summary>
        /// Starts at 0 from the constructor. Nothing in this class keeps sequence numbers unique or
        /// ordered.
        /// </summary>
        public int SequenceID
        {
            get { return _sequenceID; }
            set { _sequenceID = value; }
        }

        public string LogicA
        {
            get { return _logicA; }
            set { _logicA = value; }
        }

        public string LogicB
        {
            get { return _logicB; }
            set { _logicB = value; }
        }

        public string LogicC
        {
            get { return _logicC; }
            set { _logicC = value; }
        }

        public CompareOperatorTypes ParseCompareType
        {
            get { return parseCompareType; }
            set { parseCompareType = value; }
        }

        /// <summary>
        /// XmlSerializer uses the member name as the element name by default, so serialized data
        /// carries the leading underscore of _Object as written.
        /// </summary>
        public string _Object
        {
            get { return _object; }
            set { _object = value; }
        }

        /// <summary>
        /// A member-wise copy is a full copy here, because every field is a value type or an
        /// immutable string.
        /// </summary>
        public ParseDefinitionLogicRecord Clone()
        {
            return (ParseDefinitionLogicRecord)this.MemberwiseClone();
        }
    }
}
