/*
 * Static wrapper over a native pattern-detection library, where each public method forwards to one
 * P/Invoke entry point. The static constructor sends a license string and the screen density
 * before any member is used. Settings and registered patterns live on the native side, so a value
 * set through one call holds for every later call in the process. DetectPatterns feeds the
 * currently active touches to the native detector. Its results are then read back by index through
 * GetDetectedPatternCount and GetDetectedPattern.
 */
using System.Runtime.InteropServices;
using UnityEngine;

public class VPatternDetector
{
    private const string _libraryName = "VolumiquePatternDetector";

    /// <summary>
    /// Each extern below binds by its EntryPoint name when first called. A missing library or
    /// export raises DllNotFoundException or EntryPointNotFoundException at that call, not at
    /// startup.
    /// </summary>
    [DllImport("VolumiquePatternDetector", EntryPoint = "VPatternDetectorSetScreenPPI")]
    private static extern void VPatternDetectorSetScreenPPI(float iPPI);

    [DllImport("VolumiquePatternDetector", EntryPoint = "VPatternDetectorGetScreenPPI")]
    private static extern float VPatternDetectorGetScreenPPI();

    [DllImport("VolumiquePatternDetector", EntryPoint = "VPatternDetectorGetMM2PX")]
    private static extern float VPatternDetectorGetMM2PX();

    [DllImport("VolumiquePatternDetector", EntryPoint = "VPatternDetectorSetDistanceTolerance")]
    private static extern void VPatternDetectorSetDistanceTolerance(float iTolerance);

    [DllImport("VolumiquePatternDetector", EntryPoint = "VPatternDetectorGetDistanceTolerance")]
    private static extern float VPatternDetectorGetDistanceTolerance();

    [DllImport("VolumiquePatternDetector", EntryPoint = "VPatternDetectorSetSmoothing")]
    private static extern void VPatternDetectorSetSmoothing(float iSmoothing);

    [DllImport("VolumiquePatternDetector", EntryPoint = "VPatternDetectorGetSmoothing")]
    private static extern float VPatternDetectorGetSmoothing();

    [DllImport("VolumiquePatternDetector", EntryPoint = "VPatternDetectorSetMinTouchCount")]
    private static extern void VPatternDetectorSetMinTouchCount(int iMinTouchCount);

    [DllImport("VolumiquePatternDetector", EntryPoint = "VPatternDetectorGetMinTouchCount")]
    private static extern int VPatternDetectorGetMinTouchCount();

    [DllImport("VolumiquePatternDetector", EntryPoint = "VPatternDetectorSetDetectionLossDelay")]
    private static extern void VPatternDetectorSetDetectionLossDelay(float iDelay);

    [DllImport("VolumiquePatternDetector", EntryPoint = "VPatternDetectorGetDetectionLossDelay")]
    private static extern float VPatternDetectorGetDetectionLossDelay();

    [DllImport("VolumiquePatternDetector", EntryPoint = "VPatternDetectorSetPermanentTouchIdentification")]
    private static extern void VPatternDetectorSetPermanentTouchIdentification(bool iPermanent);

    [DllImport("VolumiquePatternDetector", EntryPoint = "VPatternDetectorGetPermanentTouchIdentification")]
    private static extern bool VPatternDetectorGetPermanentTouchIdentification();

    /// <summary>
    /// iUserData is the integer key that UnregisterPattern later takes. The two trailing offsets
    /// are passed through unchanged, and the public overloads fill them with zeros when they are
    /// omitted.
    /// </summary>
    [DllImport("VolumiquePatternDetector", EntryPoint = "VPatternDetectorRegisterPattern")]
    private static extern bool VPatternDetectorRegisterPattern(float iDistance, Vector2 iPosition, int iUserData,
        Vector2 iPositionOffset, float iAngleOffset);

    [DllImport("VolumiquePatternDetector", EntryPoint = "VPatternDetectorUnregisterPattern")]
    private static extern bool VPatternDetectorUnregisterPattern(int iUserData);

    [DllImport("VolumiquePatternDetector", EntryPoint = "VPatternDetectorUnregisterPatterns")]
    private static extern void VPatternDetectorUnregisterPatterns();

    /// <summary>
    /// The count may be smaller than the array length; DetectPatterns relies on this to pass only
    /// the filled front part of its array.
    /// </summary>
    [DllImport("VolumiquePatternDetector", EntryPoint = "VPatternDetectorDetectPatterns")]
    private static extern int VPatternDetectorDetectPatterns(VTouch[] iTouches, int iTouchCount);

    [DllImport("VolumiquePatternDetector", EntryPoint = "VPatternDetectorGetDetectedPatternCount")]
    private static extern int VPatternDetectorGetDetectedPatternCount();

    [DllImport("VolumiquePatternDetector", EntryPoint = "VPatternDetectorGetDetectedPattern")]
    private static extern VPattern VPatternDetectorGetDetectedPattern(int iIndex);

    [DllImport("VolumiquePatternDetector", EntryPoint = "VPatternDetectorSetLicense")]
    private static extern void VPatternDetectorSetLicense(string license);

    /// <summary>
    /// Takes exactly three touches and returns a distance and a position for them through out
    /// parameters.
    /// </summary>
    [DllImport("VolumiquePatternDetector", EntryPoint = "VPatternDetectorGetPointTripletInfo")]
    private static extern bool VPatternDetectorGetPointTripletInfo(VTouch[] iTouches, out float oDistance,
        out Vector2 oPosition);

    /// <summary>
    /// Runs once, before the first use of any static member, so the license and screen density
    /// reach the native side before any detection call.
    /// </summary>
    static VPatternDetector()
    {
        VPatternDetectorSetLicense(
            "name:name:Sample Licensee\n        appID: \n        expires: 02/06/2023\n        features:{patterns:[0,15,14,-4.9,11.3,32.5,0,16.2,32.5,4.9,11.3,32.5]}\n        license: YOUR_LICENSE_KEY ");
        // Screen.dpi can be 0 when Unity cannot determine it; SetScreenPPI lets a caller supply
        // the value afterwards.
        VPatternDetectorSetScreenPPI(Screen.dpi);
    }

    public static bool IsSupported()
    {
        return true;
    }

    public static float GetScreenPPI()
    {
        return VPatternDetectorGetScreenPPI();
    }

    public static void SetScreenPPI(float ppi)
    {
        VPatternDetectorSetScreenPPI(ppi);
    }

    public static float GetMM2PX()
    {
        return VPatternDetectorGetMM2PX();
    }

    public static void SetDistanceTolerance(float iTolerance)
    {
        VPatternDetectorSetDistanceTolerance(iTolerance);
    }

    public static float GetDistanceTolerance()
    {
        return VPatternDetectorGetDistanceTolerance();
    }

    public static void SetSmoothing(float iSmoothing)
    {
        VPatternDetectorSetSmoothing(iSmoothing);
    }

    public static float GetSmoothing()
    {
        return VPatternDetectorGetSmoothing();
    }

    public static void SetMinTouchCount(int iMinTouchCount)
    {
        VPatternDetectorSetMinTouchCount(iMinTouchCount);
    }

    public static int GetMinTouchCount()
    {
        return VPatternDetectorGetMinTouchCount();
    }

    public static void SetDetectionLossDelay(float iDelay)
    {
        VPatternDetectorSetDetectionLossDelay(iDelay);
    }

    public static float GetDetectionLossDelay()
    {
        return VPatternDetectorGetDetectionLossDelay();
    }

    public static void SetPermanentTouchIdentification(bool iPermanent)
    {
        VPatternDetectorSetPermanentTouchIdentification(iPermanent);
    }

    public static bool GetPermanentTouchIdentification()
    {
        return VPatternDetectorGetPermanentTouchIdentification();
    }

    /// <summary>
    /// Shorthand for the full overload, with a zero position offset and a zero angle offset.
    /// </summary>
    public static bool RegisterPattern(float iDistance, Vector2 iPosition, int iUserData)
    {
        return VPatternDetectorRegisterPattern(iDistance, iPosition, iUserData, Vector2.zero, 0);
    }

    public static bool RegisterPattern(float iDistance, Vector2 iPosition, int iUserData, Vector2 iPositionOffset,
        float iAngleOffset = 0.0f)
    {
        return VPatternDetectorRegisterPattern(iDistance, iPosition, iUserData, iPositionOffset, iAngleOffset);
    }

    public static bool UnregisterPattern(int iUserData)
    {
        return VPatternDetectorUnregisterPattern(iUserData);
    }

    public static void UnregisterPatterns()
    {
        VPatternDetectorUnregisterPatterns();
    }

    public static int DetectPatterns()
    {
        var activeCount = Input.touchCount;
        // The array is sized for every touch, including ones that are then skipped below.
        var touches = new VTouch[activeCount];

        var count = 0;

        for (var i = 0; i < activeCount; i++)
        {
            var currentTouch = Input.GetTouch(i);
            // Ended and canceled touches are skipped, so count can end below activeCount. For
            // example, with three touches and the middle one Ended, touches[0] and touches[1] are
            // filled from touches 0 and 2, and count is 2.
            if (currentTouch.phase == TouchPhase.Ended || currentTouch.phase == TouchPhase.Canceled)
                continue;
            // Positions are Unity screen pixels; fingerId, cast to IntPtr, serves as the touch's
            // identity for the native side.
            touches[count].position.x = currentTouch.position.x;
            touches[count].position.y = currentTouch.position.y;
            touches[count].ID = (System.IntPtr)currentTouch.fingerId;
            count++;
        }

        // Only the first count entries are passed as filled; any unused slots at the end stay
        // default-initialized.
        return VPatternDetectorDetectPatterns(touches, count);
    }

    public static int GetDetectedPatternCount()
    {
        return VPatternDetectorGetDetectedPatternCount();
    }

    /// <summary>
    /// Valid indexes run from 0 to GetDetectedPatternCount() - 1, read after a DetectPatterns call.
    /// </summary>
    public static VPattern GetDetectedPattern(int iIndex)
    {
        return VPatternDetectorGetDetectedPattern(iIndex);
    }

    public static bool GetPointTripletInfo(Touch[] iTouches, out float oDistance, out Vector2 oPosition)
    {
        // Only the first three touches are used, and any further ones are ignored. Unlike
        // DetectPatterns, touch phase is not checked here.
        var tripletCount = 3;
        oDistance = 0.0f;
        oPosition = Vector2.zero;
        // With fewer than three touches, it returns false with both outputs at zero, without
        // calling the native side.
        if (iTouches.Length < tripletCount)
            return false;
        var touches = new VTouch[tripletCount];
        for (var i = 0; i < tripletCount; i++)
        {
            touches[i].position.x = iTouches[i].position.x;
            touches[i].position.y = iTouches[i].position.y;
            touches[i].ID = (System.IntPtr)iTouches[i].fingerId;
        }

        return VPatternDetectorGetPointTripletInfo(touches, out oDistance, out oPosition);
    }
}
