/// <summary>
/// Turns device tilt and the acc and braking flags into static driving inputs each frame. The flags
/// are cleared after every use, so callers must set them again each frame for throttle to keep
/// easing toward 1 or -1.
/// </summary>
[System.Serializable]
public class InputManagerIphone : UnityEngine.MonoBehaviour {
    public static float throttle;
    public static float steer;
    public static float camSteer;
    public static bool acc;
    public static bool braking;
    public virtual void Update() {
        throttleFunction();
        steerFunction();
    }
    public virtual void steerFunction() {
        float vel= UnityEngine.Input.acceleration.y;
        float steerSmooth= 0;
        // range runs from 0.55 at sensitivity 0 to 0.45 at sensitivity 1. Tilt within ±0.05 gives
        // 0, and tilt at range gives full steer; range 0.45 and y 0.225 give steer -0.5.
        float range= UnityEngine.Mathf.Lerp((1- scene_manager_script.sensitivity), 0.5f, 0.9f);
        if(vel< -0.05f || !(vel<= 0.05f))steer = -UnityEngine.Mathf.Clamp(vel, -range, range) *(1/ range);
        else steer = 0;
        camSteer= UnityEngine.Mathf.SmoothDamp(camSteer, steer, ref steerSmooth, (4* UnityEngine.Time.deltaTime));
    }
    public virtual void throttleFunction() {
        float accRate= 4;
        float smooth= 0;
        if(braking)throttle = UnityEngine.Mathf.SmoothDamp(throttle, -1f, ref smooth, (accRate* UnityEngine.Time.deltaTime));
        else if(acc)throttle = UnityEngine.Mathf.SmoothDamp(throttle, 1f, ref smooth, (accRate* UnityEngine.Time.deltaTime));
        else throttle = 0;
        acc = false;
        braking = false;
    }
    public virtual void Main() {
    }
}
