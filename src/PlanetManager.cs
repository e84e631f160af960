/*
 * Holds the list of planets in flight that gravity and black holes loop over. instance finds the
 * scene's PlanetManager and caches it once found.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The planets in flight.
/// </summary>
public class PlanetManager : MonoBehaviour {

  public List<Planet> planets = new List<Planet>();

  private static PlanetManager _instance;
  public static PlanetManager instance {
    get {
      if (_instance == null) {
        _instance = GameObject.FindObjectOfType<PlanetManager>();
      }

      return _instance;
    }
  }
}
