/*
 * Serializable genre list. All is zero, so an unset genre reads as All, not as a specific genre.
 */
using System;
using System.Xml.Serialization;

namespace WeldeMex.WelleRix.Types {
  [Serializable]
  [XmlRoot(Namespace = "www.shopcompare.example")]
  public enum GenreTypes {
    All = 0,
    Computers = 1,
    Software = 2,
    Books = 3,
    Vidoes = 4,
    Games = 5,
    Music = 6,
    Electronics = 7
  }
}
