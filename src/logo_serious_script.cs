/// <summary>
/// Streams a movie, shows it on this object's GUITexture with its sound on the AudioSource, and
/// loads scene_preload when playback ends or any key is pressed.
/// </summary>
[System.Serializable]
[UnityEngine.RequireComponent(typeof(UnityEngine.GUITexture))]
[UnityEngine.RequireComponent(typeof(UnityEngine.AudioSource))]
public class logo_serious_script : UnityEngine.MonoBehaviour {
    public string url= "http://203.0.113.7/examplestudio/files/Example-Client/web/sf.ogg";
    public UnityEngine.MovieTexture movTexture;
    UnityEngine.GUITexture guivideo;
    bool ready;
    public virtual System.Collections.IEnumerator Start() {
        {
            UnityEngine.WWW www= new UnityEngine.WWW(this.url);
            this.movTexture = www.movie;
            UnityEngine.Debug.Log("download");
            // Polls each frame until the movie can play; a download error is logged and ends the
            // wait early, and the steps below still run.
            while(! this.movTexture.isReadyToPlay){
                if(!(www.error== null)){
                    UnityEngine.Debug.Log(www.error);
                    break;
                }
                yield return null;
            }
            UnityEngine.Debug.Log("downloaded");
            this.guivideo = (this.GetComponent(typeof(UnityEngine.GUITexture)) as UnityEngine.GUITexture);
            this.guivideo.texture = this.movTexture;
            this.guivideo.pixelInset = new UnityEngine.Rect(((UnityEngine.Screen.width/ 2)), ((UnityEngine.Screen.height/ 2)), 0f, 0f);
            this.audio.clip = this.movTexture.audioClip;
            UnityEngine.Debug.Log("play");
            this.movTexture.Play();
            this.audio.Play();
            this.ready = true;
            yield break;
        }
    }
    /// <summary>
    /// ready is set only after playback starts, so a movie that is not yet playing during the
    /// download does not trigger the scene change.
    /// </summary>
    public virtual void Update() {
        if((! this.movTexture.isPlaying && this.ready))UnityEngine.Application.LoadLevel("scene_preload");
        if(UnityEngine.Input.anyKeyDown){
            this.movTexture.Stop();
            UnityEngine.Application.LoadLevel("scene_preload");
        }
    }
    public virtual void Main() {
    }
}
