/*
 * Moves an object along a list of 2D offsets from its starting local position, covering one
 * segment per unit of t, which grows by Speed each second. Start builds ActualPath, which Update
 * and GetPosition need, so Start must run first.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

public class PathMovement : MonoBehaviour
{
    public void Reset()
    {
        // Before Start there is no start point yet, as when the editor resets a new component.
        if (ActualPath == null) return;
        t = 0;
        transform.localPosition = StartPosition;
    }

    public void OnDrawGizmos()
    {
        // StartPosition is zero until Start records it, so the gizmo falls back to the current
        // position.
        Vector2 start = StartPosition == Vector3.zero ? transform.position : StartPosition;
        if(Path != null && Path.Count > 0)
        {
            for (int i = 1; i < Path.Count; i++)
                Gizmos.DrawLine(start + Path[i - 1], start + Path[i]);

            if(Repeat == RepeatType.Loop)
                Gizmos.DrawLine(start + Path[Path.Count - 1], start + Path[0]);
        }
    }

    public enum RepeatType
    {
        Loop,
        Reverse,
        Snap
    }

    public List<Vector2> Path;
    public float Speed = 1;
    public UnityEvent EndOfPath;
    public RepeatType Repeat;


    float t;
    List<Vector2> ActualPath;
    Vector3 StartPosition;

    private void Start()
    {
        StartPosition = transform.localPosition;
        ActualPath = new List<Vector2>();
        ActualPath.AddRange(Path);
        if(Repeat == RepeatType.Reverse)
            ActualPath.AddRange(Path.Skip(1).Take(Path.Count - 2).Reverse().ToList());
        lastPosition = transform.position;
    }

    Vector3 lastPosition;

    private void Update()
    {
        t += Time.deltaTime * Speed;
        transform.localPosition = StartPosition + GetPosition(t);

        float dir = transform.position.x - lastPosition.x;
        // Moving left gives x scale 1; moving right or standing still gives -1.
        transform.localScale = new Vector3(dir < 0 ? 1 : -1, transform.localScale.y, transform.localScale.z);
        lastPosition = transform.position;
    }

    /// <summary>
    /// Returns the point of the path that corresponds to where the object would be located after 't'
    /// seconds of movement.
    /// </summary>
    Vector3 GetPosition(float t)
    {
        // With 6 points and t = 7.25, t wraps to 1.25, so the object is a quarter of the way from
        // point 1 to point 2.
        t = t % ActualPath.Count;
        int i = Mathf.FloorToInt(t);
        int next = i + 1;

        // The last point pairs with point 0; EndOfPath fires on every call within this segment,
        // and Snap jumps straight to point 0.
        if(next >= ActualPath.Count)
        {
            next = 0;
            EndOfPath.Invoke();
            if(Repeat == RepeatType.Snap)
            {
                t = 0;
                return ActualPath[next];
            }
        }

        float fract = t - i;
        return Vector2.Lerp(ActualPath[i], ActualPath[next], fract);
    }
}
