/*
 * An empty MonoBehaviour component that adds no behaviour to its GameObject.
 */
using UnityEngine;

public class AudioController : MonoBehaviour
{

}
