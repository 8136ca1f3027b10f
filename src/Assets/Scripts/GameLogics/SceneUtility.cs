/*
 * Finds the floor height under a point by casting down the Floor layer from 20 units above it to
 * world height -5, adding 0.05 on a hit.
 */
using UnityEngine;

public static class SceneUtility
{
    /// <summary>
    /// 위에서 아래로 Floor 레이어를 검사해 바닥 높이를 구한다.
    /// </summary>
    public static bool CheckFloor(Vector3 position, out float height)
    {
        height = 0.0f;

        float start_height = position.y + 20.0f;
        Vector3 start = new Vector3(position.x, start_height, position.z);
        RaycastHit hit_info;
        int layer_mask = LayerMask.GetMask("Floor");

        if (!Physics.Raycast(start, Vector3.down, out hit_info, start_height + 5.0f, layer_mask))
        {
            return false;
        }

        height = hit_info.point.y + 0.05f;
        return true;
    }
}
