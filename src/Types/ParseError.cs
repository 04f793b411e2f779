/*
 * Describes one error found while parsing: a description, the field type involved, and the
 * definition name, definition id, record id and sequence number that locate the failing rule. It
 * is a plain data holder with read/write properties for serialization.
 */
using System;
using System.Xml.Serialization;

namespace WeldeMex.WelleRix.Types
{
    [Serializable]     [XmlRoot(Namespace = "www.catalogtools.example")]
    public class ParseError
    {
        private string parseErrorDescription;
        private ParseDefinitionFieldTypes parseFieldType;

        private string parseDefinitionName;
        private Guid parseDefinitionID;
        private int parseDefinitionRecordID;
        private int sequenceID;

        /// <summary>
        /// Only the description gets a starting value, and it is empty rather than null. The
        /// definition name stays null until it is set.
        /// </summary>
        public ParseError()
        {
            parseErrorDescription = "";
        }

        //---------------------------------------------------
        // Accessors
        //---------------------------------------------------
        public string ParseErrorDescription
        {
            get { return parseErrorDescription; }
            set { parseErrorDescription = value; }
        }

        public ParseDefinitionFieldTypes ParseFieldType
        {
            get { return parseFieldType; }
            set { parseFieldType = value; }
        }

        public string ParseDefinitionName
        {
            get { return parseDefinitionName; }
            set { parseDefinitionName = value; }
        }

        public Guid ParseDefinitionID
        {
            get { return parseDefinitionID; }
            set { parseDefinitionID = value; }
        }

        public int ParseDefinitionRecordID
        {
            get { return parseDefinitionRecordID; }
            set { parseDefinitionRecordID = value; }
        }

        // Sequence Order Number
        public int SequenceID
        {
            get { return sequenceID; }
            set { sequenceID = value; }
        }
    }


}
