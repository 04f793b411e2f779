/*
 * Serializable enrollment modes. Optional is zero, so an unset value reads as Optional.
 */
using System;
using System.Xml.Serialization;
using WeldeMex.WelleRix.Types;

namespace WeldeMex.WelleRix.Types {
  [Serializable]
  [XmlRoot(Namespace = "www.shopcompare.example")]
  public enum FieldEnrollmentTypes {
    Optional = 0,
    Required = 1,
    Ignore = 2
  }
}
