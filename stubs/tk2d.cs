// Stand-in for 2D Toolkit's camera, sprites and progress bar: plain components that hold what
// the HUD sets on them.
using UnityEngine;

public class tk2dCamera : MonoBehaviour { }

public class tk2dSprite : MonoBehaviour { }

public class tk2dClippedSprite : MonoBehaviour
{
    public Rect ClipRect;
}

public class tk2dUIProgressBar : MonoBehaviour
{
    public float Value;
}
