/*
 * Serializable data types for a parse field. None is zero, and members 5 to 7 name character
 * restrictions.
 */
using System;
using System.Xml.Serialization;

namespace WeldeMex.WelleRix.Types{
  [Serializable]
  [XmlRoot(Namespace = "www.shopcompare.example")]
  public enum ParseDefinitionFieldDataTypes {
    None = 0,
    Integer = 1,
    Currency = 2,
    String = 3,
    Decimal = 4,
    NoCharacters = 5,
    NoNumbers = 6,
    NoSpecialCharacters = 7
  }
}
