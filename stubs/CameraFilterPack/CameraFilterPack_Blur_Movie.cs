// Stand-in for CameraFilterPack's movie-blur camera filter. It blurs nothing: it only keeps its radius.
using UnityEngine;

public class CameraFilterPack_Blur_Movie : MonoBehaviour
{
    public float Radius;
}
