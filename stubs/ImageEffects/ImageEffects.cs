// Stand-in for Unity's Standard Assets image effects GrayscaleEffect and SepiaToneEffect: camera components that are switched on and off; nothing is drawn.
using UnityEngine;

public class GrayscaleEffect : MonoBehaviour { }

public class SepiaToneEffect : MonoBehaviour { }
