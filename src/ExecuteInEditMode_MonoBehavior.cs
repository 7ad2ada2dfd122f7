using UnityEngine;

/// <summary>
/// Base for behaviours that also run in the editor (the pause menu draws its GUI there).
/// </summary>
[ExecuteInEditMode]
public abstract class ExecuteInEditMode_MonoBehavior : MonoBehaviour
{
}
