/*
 * Destroys its own GameObject one second after the component starts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Kill : MonoBehaviour
{
    IEnumerator Start()
    {
        yield return new WaitForSeconds(1);
        Destroy(gameObject);
    }
}
