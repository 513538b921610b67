using System.Collections.Generic;
using UnityEngine;

public class RectTransformSnapshot
{
    public RectTransform target;
    public Vector3 localPosition;
}

public class RectTransformSnapshotCache
{
    private readonly Dictionary<RectTransform, RectTransformSnapshot> snapshots = new Dictionary<RectTransform, RectTransformSnapshot>();

    public RectTransformSnapshot Add(RectTransform rt)
    {
        var snapshot = new RectTransformSnapshot { target = rt, localPosition = rt.localPosition };
        snapshots[rt] = snapshot;
        return snapshot;
    }

    public RectTransformSnapshot GetSnapshotFor(RectTransform rt)
    {
        RectTransformSnapshot snapshot;
        snapshots.TryGetValue(rt, out snapshot);
        return snapshot;
    }
}
