/*
 * Serializable comparison operators. filler0 takes zero, so Equals starts at one and no real
 * operator is the default.
 */
using System;
using System.Xml.Serialization;

namespace WeldeMex.WelleRix.Types {
  [Serializable]
  [XmlRoot(Namespace = "www.shopcompare.example")]
  public enum CompareOperatorTypes {
    filler0 = 0,
    Equals = 1,
    GreaterOrEqual = 2,
    LessOrEqual = 3,
    Greater = 4,
    Less = 5,
    Like = 6
  }
}
