using UnityEngine;

public static class DebugUtility
{
    private const int _kCircleSegments = 36;

    /// <summary>
    /// center 에서 height 만큼 띄운 높이에 반지름 radius 인 원을 기즈모로 그린다.
    /// </summary>
    public static void DrawCircleGizmo(Vector3 center, float height, float radius, Color color)
    {
        Gizmos.color = color;

        Vector3 origin = center + Vector3.up * height;
        Vector3 prev = origin + new Vector3(radius, 0.0f, 0.0f);
        for (int i = 1; i <= _kCircleSegments; ++i)
        {
            float angle = i * Mathf.PI * 2.0f / _kCircleSegments;
            Vector3 next = origin + new Vector3(Mathf.Cos(angle) * radius, 0.0f, Mathf.Sin(angle) * radius);
            Gizmos.DrawLine(prev, next);
            prev = next;
        }
    }
}
