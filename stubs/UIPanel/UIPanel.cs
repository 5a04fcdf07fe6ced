// Stand-in for the UI plug-in's panel: holds its drawing depth and draws nothing.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
    public int depth;
}
