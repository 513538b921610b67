using System.Collections.Generic;
using UnityEngine;

public class RectTransformSnapshot
{
    public Vector3 localPosition;
}

public class RectTransformSnapshotCache
{
    private readonly Dictionary<RectTransform, RectTransformSnapshot> snapshots = new Dictionary<RectTransform, RectTransformSnapshot>();

    public void Add(RectTransform rt)
    {
        snapshots[rt] = new RectTransformSnapshot { localPosition = rt.localPosition };
    }

    public RectTransformSnapshot GetSnapshotFor(RectTransform rt)
    {
        RectTransformSnapshot snapshot;
        snapshots.TryGetValue(rt, out snapshot);
        return snapshot;
    }
}
