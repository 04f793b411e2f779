/*
 * Pairs one parsed value with its field type and with the id and name of the parse definition that
 * produced it.
 */
using System;

namespace WeldeMex.WelleRix.Types
{
    public class ParsedValueDetail
    {
        public Guid ParseDefinitionId
        {  get; set; }

        public string ParseDefinitionName
        {  get; set; }

        public ParseDefinitionFieldTypes FieldType
        {  get; set; }

        public string ParsedValue
        {  get; set; }
    }
}
