using UnityEngine;

/// <summary>
/// Adding this component also adds a CharacterController to the object.
/// </summary>
[RequireComponent (typeof(CharacterController))]

// Require a character controller to be attached to the same game object
public class RSE_ThirdPersonController : MonoBehaviour
{
}
