/*
 * Holds one named parse definition: its identity, the retailer it belongs to, a rank, a genre, a
 * validity flag, timestamps, the parse time and the current user, plus two arrays of rule records
 * and logic records. Every member is a plain read/write property over a private field, which lets
 * the type pass through XmlSerializer and runtime serialization. Clone is its only behaviour. It
 * copies the scalar fields and rebuilds both arrays from per-element clones, so the copy can be
 * edited without touching the source.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace WeldeMex.WelleRix.Types
{
    [Serializable]     [XmlRoot(Namespace = "www.catalogtools.example")]

    public class ParseDefinition
    {
        private string parseDefinitionName;
        private Guid parseDefinitionID;

        /// <summary>
        /// No constructor fills these arrays, so a new instance holds null in both until a caller
        /// assigns them.
        /// </summary>
        private ParseDefinitionRecord[] parseDefinitionRecords;
        private ParseDefinitionLogicRecord[] parseDefinitionLogicRecords;
        private int retailerID;
        private string retailerName;
        private int rank;
        private GenreTypes genre;
        private bool validParse;

        private DateTime dateCreated;
        private DateTime dateModified;
        private long parseTimeMS;
        private string currentUser;

        public ParseDefinitionRecord[] ParseDefinitionRecords
        {
            get { return parseDefinitionRecords; }
            set { parseDefinitionRecords = value; }
        }

        public ParseDefinitionLogicRecord[] ParseDefinitionLogicRecords
        {
            get { return parseDefinitionLogicRecords; }
            set { parseDefinitionLogicRecords = value; }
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

        public int RetailerID
        {
            get { return retailerID; }
            set { retailerID = value; }
        }

        public string RetailerName
        {
            get { return retailerName; }
            set { retailerName = value; }
        }

        public int Rank
        {
            get { return rank; }
            set { rank = value; }
        }

        public GenreTypes Genre
        {
            get { return genre; }
            set { genre = value; }
        }

        public bool ValidParse
        {
            get { return validParse; }
            set { validParse = value; }
        }


        public DateTime DateCreated
        {
            get { return dateCreated; }
            set { dateCreated = value; }
        }

        public DateTime DateModified
        {
            get { return dateModified; }
            set { dateModified = value; }
        }

        public long ParseTimeMS
        {
            get { return parseTimeMS; }
            set { parseTimeMS = value; }
        }

        public string CurrentUser
        {
            get { return currentUser; }
            set { currentUser = value; }
        }

        /// <summary>
        /// MemberwiseClone copies every field, including the two array references, and the steps
        /// below replace those references with fresh arrays of element clones. A null array in the
        /// source becomes a zero-length array in the copy, so the copy never holds null here. For
        /// example, a source with three records and null logic records yields a copy with three
        /// cloned records and an empty logic array.
        /// </summary>
        public ParseDefinition Clone()
        {
            ParseDefinition pdClone = (ParseDefinition)this.MemberwiseClone();

            List<ParseDefinitionRecord> parseDefinitionRecordList = new List<ParseDefinitionRecord>();

            if (ParseDefinitionRecords != null)
            {
                foreach (ParseDefinitionRecord record in ParseDefinitionRecords)
                {
                    // Each element must be non-null, because Clone is called on it. A cloned
                    // ParseDefinitionRecord also gets its own VerifiedParsedContentList.
                    parseDefinitionRecordList.Add(record.Clone());
                }
            }

            // Assigned unconditionally, which replaces the array reference the member-wise copy
            // still shares with the source.
            pdClone.ParseDefinitionRecords = parseDefinitionRecordList.ToArray();

            List<ParseDefinitionLogicRecord> parseDefinitionLogicRecordList = new List<ParseDefinitionLogicRecord>();

            if (ParseDefinitionLogicRecords != null)
            {
                foreach (ParseDefinitionLogicRecord record in ParseDefinitionLogicRecords)
                {
                    // A member-wise copy of a logic record is complete, because that type holds
                    // only strings, an enum, ints and a bool.
                    parseDefinitionLogicRecordList.Add(record.Clone());
                }
            }

            pdClone.ParseDefinitionLogicRecords = parseDefinitionLogicRecordList.ToArray();

            return pdClone;
        }
    }
}
