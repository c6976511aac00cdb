/// <summary>
/// Empty MonoBehaviour with no fields or methods, so attaching it adds only its type.
/// </summary>
public class FieldComponent : UnityEngine.MonoBehaviour
{
}
