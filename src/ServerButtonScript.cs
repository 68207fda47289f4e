/*
 * Declares an empty behaviour with no fields or handlers.
 */
using UnityEngine;

public class ServerButtonScript : MonoBehaviour {
}
