/*
 * Holds one static Vector3 list shared by all code; the component adds no behaviour.
 */
using System.Collections.Generic;
using UnityEngine ;



public class MapDataCord : MonoBehaviour
{
    public static List<Vector3> knotsCord = new List<Vector3>();
}
