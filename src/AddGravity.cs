using UnityEngine;

/// <summary>
/// Each fixed step pulls every planet in flight but its own body.
/// </summary>
public class AddGravity : MonoBehaviour {

  public Gravity gravity;

  void FixedUpdate() {
    foreach (Planet planet in PlanetManager.instance.planets) {
      if (planet.rigidbodyComponent != gravity.rigidbodyComponent) {
        planet.rigidbodyComponent.AddForce(gravity.ForceOnPlanet(planet.rigidbodyComponent.position, planet.rigidbodyComponent.mass));
      }
    }
  }
}
