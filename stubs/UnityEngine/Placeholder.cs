namespace UnityEngine.Rendering { class _P {} }
