/*
 * Pairs a numeric parse field id with a description, and uses the description as its text form.
 */
namespace WeldeMex.WelleRix.Types
{
    public class ParseField
    {
        private int parseFieldID;
        private string parseFieldDescription;

        public ParseField()
        {

        }

        public int ParseFieldID
        {
            get { return parseFieldID; }
            set { parseFieldID = value; }
        }

        public string ParseFieldDescription
        {
            get { return parseFieldDescription; }
            set { parseFieldDescription = value; }
        }

        /// <summary>
        /// Returns an empty string instead of null when no description is set, so ToString never
        /// yields null.
        /// </summary>
        public override string ToString()
        {
            return parseFieldDescription ?? string.Empty;
        }
    }
}
