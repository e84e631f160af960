/*
 * Turns a mouse drag into a launched planet, like a slingshot. Update calls HandlePlanetCreation
 * each frame while isEnabled is set. A press inside the creation collider spawns a planet from the
 * "Planet" resource and builds two lines. While the button is held, the planet stays at the press
 * point and grows in scale and mass over time, and both lines are redrawn toward the aim point. On
 * release the planet is added to PlanetManager, thrown with the negated drag, and the lines are
 * destroyed. The trajectory preview steps black-hole gravity forward with the physics timestep.
 */
using UnityEngine;
using Vectrosity;

public class Launcher : MonoBehaviour {
	public Color[] colors = new Color[] {
		new Color32(22, 147, 165, 255),
		new Color32(251, 184, 41, 255),
		new Color32(209, 56, 29, 255),
		new Color32(228, 95, 142, 255),
		new Color32(18, 207, 155, 255),
		new Color32(11, 160, 244, 255),
		new Color32(143, 227, 126, 255),
		new Color32(6, 134, 135, 255),
	};
	
	public float initialLineWidth = 0.1f;
	public float maxPlanetScale = 0.2f;
	public float maxPlanetMass = 1f;
	
	public float createPlanetSoundVolume = 0.75f;
	
	public AudioClip createPlanetSound;
	
	public Collider2D planetCreationCollider;
	
	public Planet planetModel;
	
	public Texture slingshotLineTexture;
	public Texture trajectoryLineTexture;
	
	public bool isEnabled = true;
	
	private GameObject planetObject;
	private Planet planet;
	
	private VectorLine slingshotLine;
	private VectorLine trajectoryLine;
	
	private Vector3 startPosition;
	private float startTime;
	
	private Vector3 lastPosition;
	private Vector3 lockedPosition;
	private bool locked;
	private float lastPositionChangedTime;
	
	private float lockThreshold = 0.65f;
	private float unlockThreshold = 0.2f;
	
	public bool unimpededTrajectory { get; protected set; }
	public int numLaunched { get; protected set; }
	
	/// <summary>
	/// Line widths are relative to an 800-pixel-high screen, so at 1600 pixels the slingshot width
	/// is 10 * 2 = 20.
	/// </summary>
	private float lineScale {
		get {
			return Screen.height / 800f;
		}
	}
	
	private Vector3 GetInputPosition() {
		var inputPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		inputPosition.z = 0f;
		return inputPosition;
	}
	
	private void CreatePlanet() {
		var color = colors[Random.Range(0, colors.Length)];
		
		this.planetObject = Instantiate(Resources.Load("Planet")) as GameObject;
		// The planet stays on layer 5 while it is held; release sets it back to layer 0.
		this.planetObject.layer = 5;
		
		this.planet = this.planetObject.GetComponent<Planet>();
		this.planet.SetColor(color);
		this.planet.SetOrbAlpha(0.5f);
		
		// Mass and gravitational constant start equal to planetModel; HandlePlanetCreation then
		// raises the mass while the planet is held.
		this.planet.rigidbodyComponent.mass = this.planetModel.rigidbodyComponent.mass;
		this.planet.addGravity.gravity.gravitationalConstant = this.planetModel.addGravity.gravity.gravitationalConstant;
		
		AudioSource.PlayClipAtPoint(this.createPlanetSound, this.planetObject.transform.position, this.createPlanetSoundVolume);
	}
	
	private void CreateSlingshotLine() {
		// The point list starts empty and is refilled in screen coordinates every frame.
		this.slingshotLine = new VectorLine("SlingshotLine", new System.Collections.Generic.List<Vector2>(), this.slingshotLineTexture, 10f * lineScale);
		this.slingshotLine.textureScale = 1f;
	}
	
	private void CreateTrajectoryLine() {
		this.trajectoryLine = new VectorLine("TrajectoryLine", new System.Collections.Generic.List<Vector2>(), this.trajectoryLineTexture, 7.5f * lineScale, LineType.Continuous, Joins.Weld);
		this.trajectoryLine.textureScale = 1f;
	}
	
	private void UpdateSlingshotLine(Vector3 position, Vector3 planetPosition) {
		// The texture scrolls faster as the drag gets longer.
		var textureSpeed = (position - planetPosition).magnitude;
		this.slingshotLine.textureOffset = -Time.time * textureSpeed;
		
		this.slingshotLine.points2.Clear();
		this.slingshotLine.points2.Add(Camera.main.WorldToScreenPoint(position));
		this.slingshotLine.points2.Add(Camera.main.WorldToScreenPoint(planetPosition));
		this.slingshotLine.SetColor(this.planet.spriteRenderer.color);
		this.slingshotLine.Draw();
	}
	
	/// <summary>
	/// Returns true only when the simulated path ends without hitting anything. It returns false
	/// whenever trajectory mode is off.
	/// </summary>
	private bool UpdateTrajectoryLine(Vector3 inputPosition, Vector3 planetPosition) {
		this.trajectoryLine.points2.Clear();
		
		if (ModeManager.instance.trajectory == false) {
			// Drawing an empty line erases the points from the previous frame.
			this.trajectoryLine.Draw();
			return false;
		}
		
		float textureSpeed = 5f;
		
		var lineColors = new System.Collections.Generic.List<Color32>();
		
		var forceDirection = inputPosition - planetPosition;
		// The start velocity is the negated drag, the same as the -drag passed to Throw on
		// release.
		var velocity = -forceDirection;
		var position = planetPosition;
		
		var deltaTime = Time.fixedDeltaTime;
		
		int iterations = 1000;
		int stepSize = 1;
		float minDistance = 0.25f / 1.25f;
		
		var hitCollider = false;
		
		var affectingBlackHoles = new System.Collections.Generic.List<BlackHole>();
		
		foreach (var blackHole in BlackHoleManager.instance.blackHoles) {
			// Black holes with a zero gravitational constant exert no force, so they are left out
			// of the simulation.
			if (Mathf.Abs(blackHole.addGravity.gravity.gravitationalConstant) > 0f) {
				affectingBlackHoles.Add(blackHole);
			}
		}
		
		this.trajectoryLine.points2.Add(Camera.main.WorldToScreenPoint(planetPosition));
		
		// Runs at most 1000 steps; with a 0.02 s fixedDeltaTime that previews 20 seconds.
		for (int i = 0; i < iterations && !hitCollider; i++) {
			var totalForce = Vector3.zero;
			
			foreach (var blackHole in affectingBlackHoles) {
				var difference = blackHole.rigidbodyComponent.position - (Vector2) position;
				
				// The path counts as blocked if it comes within 0.2 units of a black hole,
				// overlaps one while collisions are on, or passes cullRadius from the origin. All
				// three checks run inside this loop, so they only happen when at least one black
				// hole exerts force.
				if (difference.magnitude < minDistance) {
					hitCollider = true;
				}
				
				var blackHoleRadius = blackHole.colliderComponent.radius * blackHole.transform.localScale.x;
				var planetRadius = this.planet.colliderComponent.radius * this.planet.transform.localScale.x;
				
				if (ModeManager.instance.collisions && difference.magnitude < blackHoleRadius + planetRadius) {
					hitCollider = true;
				}
				
				if (position.magnitude > this.planet.cullRadius) {
					hitCollider = true;
				}
				
				totalForce += (Vector3) blackHole.addGravity.gravity.ForceOnPlanet(position, this.planet.rigidbodyComponent.mass);
			}
			
			// Velocity is updated first and the new velocity then moves the position, which is
			// semi-implicit Euler.
			velocity += totalForce / this.planet.rigidbodyComponent.mass * deltaTime;
			position += velocity * deltaTime;
			
			// Points stop being added once the path is blocked. Alpha fades with the step index,
			// so step 500 gets alpha 0.5.
			if (i % stepSize == 0 && !hitCollider) {
				this.trajectoryLine.points2.Add(Camera.main.WorldToScreenPoint(position));
				
				var pointColor = this.planet.spriteRenderer.color;
				
				pointColor.a = 1f - (float) i / iterations;
				
				lineColors.Add(pointColor);
			}
		}
		
		// The texture stops scrolling when the preview shows a collision with collisions enabled.
		if (!hitCollider || !ModeManager.instance.collisions) {
			this.trajectoryLine.textureOffset = -Time.time * textureSpeed;
		}
		
		
		// Triangle wave with a 0.5 s period: ratio is 1 at multiples of 0.5 s and 0 at 0.25 s, so
		// the orb alpha pulses between 0.5 and 1.
		var ratio = Mathf.Abs(Time.time % 0.5f - 0.25f) * 4f;
		var orbAlpha = Mathf.Lerp(0.5f, 1f, ratio);
		this.planet.SetOrbAlpha(orbAlpha);
		
		// There is one color for each added point, so the start point has no color entry and each
		// segment gets one color.
		this.trajectoryLine.SetColors(lineColors);
		this.trajectoryLine.Draw();
		
		return !hitCollider;
	}
	
	private void HandlePlanetCreation() {
		var inputPosition = GetInputPosition();
		
		if (Input.GetMouseButtonDown(0)) {
			// Creation area check.
			if (Physics2D.OverlapPoint(inputPosition) != this.planetCreationCollider) {
				return;
			}
			
			// Chartboost check.
			if (ChartboostSDK.Chartboost.isAnyViewVisible()) {
				return;
			}
			
			// Convert check.
			if (ConvertUserManager.instance.IsShowing()) {
				return;
			}
			
			// Create a new planet.
			CreatePlanet();
			
			// Save data.
			this.startPosition = inputPosition;
			this.startTime = Time.time;
			
			// Each new planet starts with the aim unlocked.
			this.locked = false;
			
			// Create lines.
			CreateSlingshotLine();
			CreateTrajectoryLine();
		}
		
		
		// Handle drawing.
		if (this.planetObject == null) {
			return;
		}
		
		var aimPosition = this.locked ? this.lockedPosition : inputPosition;
		var drag = aimPosition - this.startPosition;
		float elapsed = Time.time - this.startTime;
		
		this.planetObject.transform.position = this.startPosition;
		UpdateSlingshotLine(aimPosition, this.planetObject.transform.position);
		var unimpeded = UpdateTrajectoryLine(aimPosition, this.planetObject.transform.position);
		
		// factor = 1 - e^(-t/2), about 0.63 after 2 s and 0.86 after 4 s. It approaches 1 but
		// never reaches it, so scale and mass approach their maximums.
		var factor = 1f - Mathf.Exp(-elapsed * 0.5f);
		var scale = Mathf.Lerp(this.planetModel.transform.localScale.x, this.maxPlanetScale, factor);
		this.planetObject.transform.localScale = new Vector3(scale, scale, scale);
		
		var mass = Mathf.Lerp(this.planetModel.rigidbodyComponent.mass, this.maxPlanetMass, factor);
		this.planet.rigidbodyComponent.mass = mass;
		
		// Handle release.
		if (Input.GetMouseButtonUp(0)) {
			// Stores the preview result from this frame.
			this.unimpededTrajectory = unimpeded;
			
			PlanetManager.instance.planets.Add(this.planet);
			
			this.planet.Throw(-drag);
			this.planetObject.layer = 0; // Default
			this.planet.SetOrbAlpha(1f);
			
			this.numLaunched++;
			
			// Clear.
			this.planetObject = null;
			this.planet = null;
			
			VectorLine.Destroy(ref this.slingshotLine);
			VectorLine.Destroy(ref this.trajectoryLine);
		}
		
		
		// Handle locking.
		if (inputPosition != this.lastPosition) {
			// Real time is used here, so a changed Time.timeScale does not affect locking.
			this.lastPositionChangedTime = Time.realtimeSinceStartup;
		}
		
		this.lastPosition = inputPosition;
		
		if (this.locked == false) {
			// The aim locks after the mouse stays still for 0.65 s. It unlocks once the mouse
			// moves more than 0.2 world units from the locked point.
			if (Time.realtimeSinceStartup - this.lastPositionChangedTime > this.lockThreshold) {
				// Lock position.
				this.lockedPosition = inputPosition;
				this.locked = true;
			}
		} else if (this.locked) {
			if ((inputPosition - this.lockedPosition).magnitude > this.unlockThreshold) {
				this.locked = false;
			}
		}
	}
	
	private void Start() {
		// Subscribed here and unsubscribed in OnDestroy.
		ScreenshotManager.ScreenshotFinishedSaving += ScreenshotSaved;
		
		// VectorLine draws on a canvas that uses the main camera.
		VectorLine.SetCanvasCamera(Camera.main);
	}
	
	private void OnDestroy() {
		ScreenshotManager.ScreenshotFinishedSaving -= ScreenshotSaved;
	}
	
	private void Update() {
		if (this.isEnabled) {
			HandlePlanetCreation();
		}
	}
	
	private void ScreenshotSaved(string path) {
	}
}
