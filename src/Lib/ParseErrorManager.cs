/*
 * Collects parse errors in memory and returns them as a typed array in the order they were added.
 * Errors are only appended and never removed, so HasErrors stays true once any error is recorded.
 * The record-based overload takes its fields from a ParseDefinitionRecord and delegates to the
 * full overload.
 */
using System;
using System.Collections;
using WeldeMex.WelleRix.Types;
using System.Xml.Serialization;

namespace WeldeMex.WelleRix.Lib {
  [XmlRoot(Namespace = "www.shopcompare.example")]
  public class ParseErrorManager {
    /// <summary>
    /// This list is untyped, but only AddParseError appends to it, so every entry is a ParseError
    /// and the cast in GetParseErrors holds.
    /// </summary>
    private ArrayList parseErrors;
    public ParseErrorManager() {
      this.parseErrors = new ArrayList();
    }

    public bool HasErrors {
      get {
        if (this.parseErrors.Count > 0) {
          return true;
        }
        return false;
      }
    }

    /// <summary>
    /// Builds a new array on each read; with no errors it returns a zero-length array, not null.
    /// </summary>
    public ParseError[] GetParseErrors {
      get {
        return (ParseError[])this.parseErrors.ToArray(typeof(ParseError));
      }
    }


    public void AddParseError(string errorDescription,
                              string parseDefinitionName,
                              Guid parseDefinitionID,
                              Int32 parseDefinitionRecordID,
                              ParseDefinitionFieldTypes parseFieldType,
                              Int32 sequenceID) {
      ParseError parseError = new ParseError();
      parseError.ParseErrorDescription = errorDescription;
      parseError.ParseDefinitionName = parseDefinitionName;
      parseError.ParseDefinitionID = parseDefinitionID;
      parseError.ParseDefinitionRecordID = parseDefinitionRecordID;
      parseError.ParseFieldType = parseFieldType;
      parseError.SequenceID = sequenceID;

      this.parseErrors.Add(parseError);
    }

    /// <summary>
    /// pdr must be non-null; its ParseDefinitionItemID becomes the error's ParseDefinitionRecordID.
    /// </summary>
    public void AddParseError(string errorDescription,
                          ParseDefinitionRecord pdr) {

      this.AddParseError(errorDescription,
         pdr.ParseDefinitionName,
         pdr.ParseDefinitionID,
         pdr.ParseDefinitionItemID,
         pdr.ParseDefinitionField,
         pdr.SequenceID);
    }
  }
}
