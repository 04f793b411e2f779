using System;
using System.Collections.Generic;

namespace WeldeMex.WelleRix.Types
{
    /// <summary>
    /// A retailer (seller) with the parse definitions that are active for it.
    /// </summary>
    [Serializable]
    public class Retailer
    {
        public int RetailerID { get; set; }

        public string RetailerName { get; set; }

        public object RecordStatus { get; set; }

        public ParseDefinition[] ActiveParseDefinitions { get; set; }

        public void SetActiveParseDefinitions(ParseDefinition[] parseDefinitions)
        {
            ActiveParseDefinitions = parseDefinitions;
        }

        /// <summary>
        /// Copies of the active definitions, so a parse can write onto its records without
        /// changing the retailer's own.
        /// </summary>
        public ParseDefinition[] GetClonedActiveParseDefinitions()
        {
            List<ParseDefinition> clones = new List<ParseDefinition>();
            if (ActiveParseDefinitions != null)
            {
                foreach (ParseDefinition pd in ActiveParseDefinitions)
                {
                    clones.Add(pd.Clone());
                }
            }
            return clones.ToArray();
        }
    }
}
