// Stand-in for Unity's AI Navigation package: baking only logs; no navigation mesh is made.
using UnityEngine;

namespace Unity.AI.Navigation
{
    public class NavMeshSurface : MonoBehaviour
    {
        public void BuildNavMesh() => Debug.Log($"NavMeshSurface: baked over {Physics.ActiveColliders().Length} active colliders");
    }
}
