/*
 * Each fixed step, for every planet in PlanetManager's list, adds the signed angle between the
 * planet's previous and current offset from this body, so the running sum counts turns in either
 * direction. OrbitingPlanets reports the current planets whose sum has reached the target. The
 * hole joins BlackHoleManager's list on Awake and leaves it on OnDestroy.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Counts the turns each planet in flight makes around it from the angle it sweeps step by step.
/// </summary>
public class BlackHole : MonoBehaviour {

  public Rigidbody2D rigidbodyComponent;
  public CircleCollider2D colliderComponent;
  public AddGravity addGravity;
  public TextMesh counter;
  public int targetOrbitsPerPlanet = 1;

  private Dictionary<Planet, Vector2> lastOffsets = new Dictionary<Planet, Vector2>();
  private Dictionary<Planet, float> sweptAngles = new Dictionary<Planet, float>();

  public List<Planet> OrbitingPlanets() {
    // Abs lets clockwise and counterclockwise orbits both count. With targetOrbitsPerPlanet 1 a
    // planet needs |sum| ≥ 6.283 radians. A planet seen in only one step has no sum yet and is
    // left out.
    return PlanetManager.instance.planets.Where(planet =>
      sweptAngles.ContainsKey(planet) && Mathf.Abs(sweptAngles[planet]) >= 2.0f * Mathf.PI * targetOrbitsPerPlanet).ToList();
  }

  public void SetCounter(int count) {
    counter.text = count.ToString();
  }

  void FixedUpdate() {
    foreach (Planet planet in PlanetManager.instance.planets) {
      Vector2 offset = planet.rigidbodyComponent.position - rigidbodyComponent.position;
      Vector2 lastOffset;
      if (lastOffsets.TryGetValue(planet, out lastOffset)) {
        float swept;
        sweptAngles.TryGetValue(planet, out swept);
        // The signed angle from the last offset to this one.
        sweptAngles[planet] = swept + Mathf.Atan2(lastOffset.x * offset.y - lastOffset.y * offset.x, lastOffset.x * offset.x + lastOffset.y * offset.y);
      }
      lastOffsets[planet] = offset;
    }
  }

  void Awake() {
    BlackHoleManager.instance.blackHoles.Add(this);
  }

  void OnDestroy() {
    BlackHoleManager.instance.blackHoles.Remove(this);
  }
}
