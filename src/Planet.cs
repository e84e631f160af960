using UnityEngine;

/// <summary>
/// A planet in flight leaves the game when it meets a black hole (with collisions on) or flies past
/// cullRadius from the world origin.
/// </summary>
public class Planet : MonoBehaviour {

  public Rigidbody2D rigidbodyComponent;
  public CircleCollider2D colliderComponent;
  public SpriteRenderer spriteRenderer;
  public SpriteRenderer orb;
  public AddGravity addGravity;
  public float cullRadius = 12.0f;

  public void SetColor(Color color) {
    spriteRenderer.color = color;
  }

  public void SetOrbAlpha(float alpha) {
    Color color = orb.color;
    color.a = alpha;
    orb.color = color;
  }

  public void Throw(Vector3 forceDirection) {
    rigidbodyComponent.velocity = forceDirection;
  }

  void FixedUpdate() {
    if (!PlanetManager.instance.planets.Contains(this)) {
      return;
    }
    bool hit = transform.position.magnitude > cullRadius;
    foreach (BlackHole blackHole in BlackHoleManager.instance.blackHoles) {
      float distance = (blackHole.rigidbodyComponent.position - rigidbodyComponent.position).magnitude;
      float radii = blackHole.colliderComponent.radius * blackHole.transform.localScale.x + colliderComponent.radius * transform.localScale.x;
      hit = hit || (ModeManager.instance.collisions && distance < radii);
    }
    if (hit) {
      PlanetManager.instance.planets.Remove(this);
      Destroy(gameObject);
    }
  }
}
