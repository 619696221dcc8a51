using System.Collections.Generic;

namespace Kassa
{
  /// <summary>
  /// ProgListElement  (Element für die Programierfunktionsliste)
  /// </summary>

  public class ProgListElement
  {
    /// <summary>
    /// Bezeichnung dieses Elements in der Liste
    /// </summary>
    public string Section { get; set; }

    /// <summary>
    /// Public field, not a property, so callers can replace the list; both constructors start it
    /// empty, never null.
    /// </summary>
    public List<IStamm> Daten; 
    public ProgListElement()
    {
      Daten = new List<IStamm>();
    }

    /// <summary>
    /// The parameterless constructor leaves Section null.
    /// </summary>
    public ProgListElement(string S)
    {
      Daten = new List<IStamm>();
      Section = S;
    }
  }
}
