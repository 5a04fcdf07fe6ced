// Stand-in for the SuperTextMesh text plug-in: a label that holds its text and draws nothing.
using UnityEngine;

public class SuperTextMesh : MonoBehaviour
{
    public string Text = "";
}
