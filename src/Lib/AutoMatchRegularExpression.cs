/*
 * Holds one regular expression for a parse definition field, with the rank applied and the
 * no-match flag used when it evaluates true.
 */
using System;

namespace WeldeMex.WelleRix.Lib
{
    public class AutoMatchRegularExpression
    {
        public int ParseDefinitionFieldID { get; set; } = 0;
        public String regularExpression { get; set; }

        public int appliedRankOnTrueEvaluation { get; set; }
        public Boolean noMatchConditionOnTrueEvaluation { get; set; } = false;

        public String ParseDefinitionFieldName { get; set; }
        
    }
}
