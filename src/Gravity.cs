using UnityEngine;

/// <summary>
/// The pull of its own body: G * M * m / r^2 toward the body.
/// </summary>
public class Gravity : MonoBehaviour {

  public float gravitationalConstant = 1.0f;
  public Rigidbody2D rigidbodyComponent;

  public Vector2 ForceOnPlanet(Vector2 position, float mass) {
    Vector2 difference = rigidbodyComponent.position - position;
    float distance = difference.magnitude;
    return difference * (gravitationalConstant * rigidbodyComponent.mass * mass / (distance * distance * distance));
  }
}
