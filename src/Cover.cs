using UnityEngine;

/// Marks a cover object in a mission scene.
public class Cover : MonoBehaviour {}
