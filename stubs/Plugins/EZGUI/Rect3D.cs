// Stand-in for the sprite-UI kit's Rect3D: a rectangle in 3D space given by three of its corners.
using UnityEngine;

public struct Rect3D
{
    private Vector3 m_topLeft;
    private Vector3 m_topRight;
    private Vector3 m_bottomLeft;

    public Rect3D(Vector3 topLeft, Vector3 topRight, Vector3 bottomLeft)
    {
        m_topLeft = topLeft;
        m_topRight = topRight;
        m_bottomLeft = bottomLeft;
    }
}
