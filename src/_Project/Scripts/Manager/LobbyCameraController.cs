/*
 * Jumps the lobby camera to the transform stored in Nodes at the index equal to the NodeType
 * value, copying its position and rotation. A missing array, an index past the end or an empty
 * slot leaves the camera where it is.
 */
using UnityEngine;

/// <summary>
/// 로비 카메라: 메뉴마다 정해진 위치(Nodes, NodeType 순서)로 옮긴다.
/// </summary>
public class LobbyCameraController : MonoBehaviour
{
    public enum NodeType
    {
        Garage = 0,
        Studio,
        Delivery,
        VehicleShop
    }

    public Transform[] Nodes;

    public void MoveToNodeImmediately(NodeType node_type)
    {
        int index = (int)node_type;
        if (Nodes == null || index >= Nodes.Length || Nodes[index] == null)
        {
            return;
        }

        transform.position = Nodes[index].position;
        transform.rotation = Nodes[index].rotation;
    }
}
