/// <summary>
/// Loads scene_preload on the first frame, so this scene only passes control on.
/// </summary>
[System.Serializable]
public class logo_serious_iphone_script : UnityEngine.MonoBehaviour {
    public virtual void Start() {
    }
    public virtual void Update() {
        UnityEngine.Application.LoadLevel("scene_preload");
    }
    public virtual void Main() {
    }
}
