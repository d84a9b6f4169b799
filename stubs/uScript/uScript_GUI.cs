// Stand-in for uScript's uScript_GUI, the component that forwards OnGUI to graphs; the graphs only declare a field of it.
using UnityEngine;

public class uScript_GUI : MonoBehaviour
{
}
