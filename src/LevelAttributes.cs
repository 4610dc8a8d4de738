/*
 * Owns the level's rectangular play area. It builds four box colliders around that area and keeps
 * them, the camera's scroll limits and platform activation in step with it. Start creates the
 * colliders as named children, and UpdateBoundary finds them by those names to resize them. During
 * a match, UpdateInMatchBoundary pulls the left wall along behind the character. It also trims the
 * camera limits and switches platforms off behind the wall and on ahead of the character.
 */
using System;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class LevelAttributes : MonoBehaviour {
	public GameLogic gameLogic;
	public CameraScrolling mainCameraController;
	public PlatformGenerator platformController;
	public Rect bounds;
	public float colliderThickness = 10;
	
	private Color sceneViewDisplayColor = new Color(0.2f, 0.74f, 0.27f, 0.5f);
	private BoxCollider leftBoundaryCollider;
	private float leftBoundaryBehindCharacter = 20;
	/// <summary>
	/// Cached lookup. It is cleared in OnDisable, so the next GetInstance searches the scene again.
	/// </summary>
	private static LevelAttributes instance;
	
	public static LevelAttributes GetInstance() {
		if (!instance)
			instance = FindObjectOfType(typeof(LevelAttributes)) as LevelAttributes;
		return instance;
	}
	
	public virtual void OnDisable() {
		instance = null;
	}
	
	public virtual void OnDrawGizmos() {
		Gizmos.color = sceneViewDisplayColor;
		Vector3 p0 = new Vector3(bounds.xMin, bounds.yMax, 0);
		Vector3 p1 = new Vector3(bounds.xMin, bounds.yMin, 0);
		Vector3 p2 = new Vector3(bounds.xMax, bounds.yMax, 0);
		Vector3 p3 = new Vector3(bounds.xMax, bounds.yMin, 0);
		Gizmos.DrawLine(p0, p1);
		Gizmos.DrawLine(p1, p3);
		Gizmos.DrawLine(p3, p2);
		Gizmos.DrawLine(p2, p0);
	}
	
	public virtual void Reset() {
		bounds = new Rect(0, -75, 34, 150);
		UpdateBoundary(bounds);
		platformController.DeactivatePlatforms(bounds);
	}
	
	/// <summary>
	/// Example: targetScore 50 and matchStartPoint.x 10 give Rect(0, -50, 65, 100). A score of 0 or
	/// less uses 100000 as the length.
	/// </summary>
	public virtual void SetDifficulty(GameLevelInfo info) {
		if (gameLogic.status == Status.MainMenu) {
			bounds = new Rect(0, -75, 34, 150);
		} else {
			int patternLength = info.targetScore <= 0 ? 100000 : info.targetScore;
			bounds = new Rect(0, 0-patternLength, gameLogic.matchStartPoint.x + patternLength + 5, patternLength * 2);
		}
		UpdateBoundary(bounds);
	}
	
	/// <summary>
	/// Must run after Start, which assigns leftBoundaryCollider.
	/// </summary>
	public virtual void UpdateInMatchBoundary(Vector3 characterPosition, bool reset) {
		// Example with thickness 10: a character at x 50 puts the wall centre at 30. Near the
		// start the centre is clamped to -5, which matches the wall position UpdateBoundary sets
		// for xMin 0.
		float newLeftBoundary = Mathf.Max(-colliderThickness*0.5f, characterPosition.x - leftBoundaryBehindCharacter);
		// The wall only moves right, and only by at least one unit per step, unless reset forces
		// it. If the character moves back left, the wall stays where it is.
		if (newLeftBoundary - leftBoundaryCollider.center.x >= 1 || reset) {
			Vector3 leftCenter = leftBoundaryCollider.center;
			leftCenter.x = newLeftBoundary;
			leftBoundaryCollider.center = leftCenter;
			
			// Inner face of the left wall; with centre 30 and thickness 10 this is 35.
			float actualBoundary = newLeftBoundary + colliderThickness * 0.5f;
			// camera scrolling boundary is used to determine camera position
			Rect camBoundary = new Rect(actualBoundary-5, bounds.y, bounds.width - actualBoundary + 10, bounds.height);
			mainCameraController.UpdateBoundary(camBoundary);
			
			// deactivate the platforms that are not managed by the platform controller
			Rect deactBound = new Rect(actualBoundary, bounds.y, bounds.width - actualBoundary, bounds.height);
			platformController.DeactivatePlatforms(deactBound);
			
			// activate the platforms to a the generation limit
			Rect actBound = new Rect(actualBoundary+1, bounds.y, characterPosition.x + platformController.generationTriggerDistance - actualBoundary-1, bounds.height);
			platformController.ActivatePlatforms(actBound, characterPosition);
		}
	}

	/// <summary>
	/// The child names here must match the names UpdateBoundary looks up. Before Start runs,
	/// UpdateBoundary only stores the rectangle.
	/// </summary>
	public virtual void Start() {
		GameObject createdBoundaries = new GameObject("Created Boundaries");
		createdBoundaries.transform.parent = transform;
		
		BoxCollider newCollider = null;
		// left boundary
		GameObject g = new GameObject("Left Boundary");
		g.transform.parent = createdBoundaries.transform;
		newCollider = g.AddComponent(typeof(BoxCollider)) as BoxCollider;
		// Kept so that in-match updates can move only this wall without a name lookup.
		leftBoundaryCollider = newCollider;
		// right boundary
		g = new GameObject("Right Boundary");
		g.transform.parent = createdBoundaries.transform;
		newCollider = g.AddComponent(typeof(BoxCollider)) as BoxCollider;
		// top boundary
		g = new GameObject("Top Boundary");
		g.transform.parent = createdBoundaries.transform;
		newCollider = g.AddComponent(typeof(BoxCollider)) as BoxCollider;
		// bottom boundary
		g = new GameObject("Bottom Boundary (Including Fallout Buffer)");
		g.transform.parent = createdBoundaries.transform;
		newCollider = g.AddComponent(typeof(BoxCollider)) as BoxCollider;
		
		UpdateBoundary(bounds);
	}
	
	/// <summary>
	/// Each wall is colliderThickness thick and sits just outside the rectangle. The side walls are
	/// lengthened by one thickness at each end so the corners are closed. Example: bounds (0, -75,
	/// 34, 150) with thickness 10 gives a left wall centred at (-5, 0) with size 10 x 170.
	/// </summary>
	private void UpdateBoundary(Rect bounds) {
		this.bounds = bounds;

		Transform dad = transform.Find("Created Boundaries");
		if (dad != null) {
			BoxCollider collider = null;
			// left
			collider = (dad.Find("Left Boundary").GetComponent(typeof(BoxCollider)) as BoxCollider);
			collider.size = new Vector3(colliderThickness, bounds.height + colliderThickness*2, colliderThickness);
			collider.center = new Vector3(bounds.xMin - colliderThickness*0.5f, (bounds.yMin + bounds.yMax)*0.5f, 0);
			// right
			collider = (dad.Find("Right Boundary").GetComponent(typeof(BoxCollider)) as BoxCollider);
			collider.size = new Vector3(colliderThickness, bounds.height + colliderThickness*2, colliderThickness);
			collider.center = new Vector3(bounds.xMax + colliderThickness*0.5f, (bounds.yMin + bounds.yMax)*0.5f, 0);
			// top
			collider = (dad.Find("Top Boundary").GetComponent(typeof(BoxCollider)) as BoxCollider);
			collider.size = new Vector3(bounds.width + colliderThickness*2, colliderThickness, colliderThickness);
			collider.center = new Vector3(bounds.x + bounds.width*0.5f, bounds.yMax + colliderThickness*0.5f, 0);
			// bottom
			collider = (dad.Find("Bottom Boundary (Including Fallout Buffer)").GetComponent(typeof(BoxCollider)) as BoxCollider);
			collider.size = new Vector3(bounds.width + colliderThickness*2, colliderThickness, colliderThickness);
			collider.center = new Vector3(bounds.x + bounds.width*0.5f, bounds.yMin - colliderThickness*0.5f, 0);
			
			// also notify all other subsystems (ex. camera controller)
			mainCameraController.UpdateBoundary(bounds);
		}
	}
}
