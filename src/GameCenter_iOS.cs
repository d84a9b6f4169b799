/*
 * An empty component whose Start and Update do nothing.
 */
using UnityEngine;


public class GameCenter_iOS : MonoBehaviour
{   
    void Start () 
    {   
    }
	
    void Update () 
    {   
    }
}
