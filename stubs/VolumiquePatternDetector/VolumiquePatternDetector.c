/*
 * Stand-in for the native library VolumiquePatternDetector (the tangible pattern detector that
 * 002_TangibleScript/src/VPatternDetector.cs binds through DllImport), written from its callers.
 *
 * It exports every entry point VPatternDetector declares, with the argument and return layouts
 * declared there. Its settings work (each setter stores, its getter returns what was stored;
 * GetMM2PX follows the screen PPI), and patterns register and unregister by their user data in a
 * small fixed table.
 *
 * Its licence check always refuses: VPatternDetectorSetLicense only stores the text it is given,
 * no key exists here and no text or date is ever accepted. Detection therefore always refuses:
 * DetectPatterns and GetDetectedPatternCount answer 0, GetPointTripletInfo answers false with a
 * zero distance and position, GetDetectedPattern returns a zeroed pattern.
 *
 * Built into libVolumiquePatternDetector.so by stubs/Libraries/Libraries.csproj.
 */

#include <stdint.h>
#include <stdlib.h>
#include <string.h>

#if defined(_WIN32)
#define VPD_EXPORT __declspec(dllexport)
#else
#define VPD_EXPORT __attribute__((visibility("default")))
#endif

/* UnityEngine.Vector2: sequential, two floats. */
typedef struct
{
    float x;
    float y;
} VVector2;

/* VTouch (002_TangibleScript/src/VPatternStructs.cs): position, then ID (IntPtr). */
typedef struct
{
    VVector2 position;
    intptr_t ID;
} VTouch;

/* VPattern (002_TangibleScript/src/VPatternStructs.cs): position, direction, then userData (IntPtr). */
typedef struct
{
    VVector2 position;
    VVector2 direction;
    intptr_t userData;
} VPattern;

/* bool parameters and results of a DllImport marshal as the 4-byte BOOL. */
typedef int32_t VBOOL;
#define VTRUE 1
#define VFALSE 0

/* Millimetres per inch, for GetMM2PX. */
#define MM_PER_INCH 25.4f

#define MAX_PATTERNS 64

typedef struct
{
    int used;
    float distance;
    VVector2 position;
    int userData;
    VVector2 positionOffset;
    float angleOffset;
} RegisteredPattern;

static float screenPPI = 0.0f;
static float distanceTolerance = 1.0f;
static float smoothing = 0.0f;
static int minTouchCount = 3;
static float detectionLossDelay = 0.0f;
static VBOOL permanentTouchIdentification = VFALSE;

static RegisteredPattern patterns[MAX_PATTERNS];

static char *licenseText = NULL;

/* Patterns found by the last detection; detection refuses here, so it stays 0. */
static int detectedPatternCount = 0;

/*
 * The licence check. No key exists in this stand-in: whatever licence text was stored, the check
 * refuses. Nothing here can make it pass.
 */
static int LicenseAccepted(void)
{
    return 0;
}

VPD_EXPORT void VPatternDetectorSetScreenPPI(float iPPI)
{
    screenPPI = iPPI;
}

VPD_EXPORT float VPatternDetectorGetScreenPPI(void)
{
    return screenPPI;
}

VPD_EXPORT float VPatternDetectorGetMM2PX(void)
{
    /* Pixels per millimetre at the current screen density. */
    return screenPPI / MM_PER_INCH;
}

VPD_EXPORT void VPatternDetectorSetDistanceTolerance(float iTolerance)
{
    distanceTolerance = iTolerance;
}

VPD_EXPORT float VPatternDetectorGetDistanceTolerance(void)
{
    return distanceTolerance;
}

VPD_EXPORT void VPatternDetectorSetSmoothing(float iSmoothing)
{
    smoothing = iSmoothing;
}

VPD_EXPORT float VPatternDetectorGetSmoothing(void)
{
    return smoothing;
}

VPD_EXPORT void VPatternDetectorSetMinTouchCount(int32_t iMinTouchCount)
{
    minTouchCount = iMinTouchCount;
}

VPD_EXPORT int32_t VPatternDetectorGetMinTouchCount(void)
{
    return minTouchCount;
}

VPD_EXPORT void VPatternDetectorSetDetectionLossDelay(float iDelay)
{
    detectionLossDelay = iDelay;
}

VPD_EXPORT float VPatternDetectorGetDetectionLossDelay(void)
{
    return detectionLossDelay;
}

VPD_EXPORT void VPatternDetectorSetPermanentTouchIdentification(VBOOL iPermanent)
{
    permanentTouchIdentification = iPermanent ? VTRUE : VFALSE;
}

VPD_EXPORT VBOOL VPatternDetectorGetPermanentTouchIdentification(void)
{
    return permanentTouchIdentification;
}

static RegisteredPattern *FindPattern(int userData)
{
    for (int i = 0; i < MAX_PATTERNS; i++)
    {
        if (patterns[i].used && patterns[i].userData == userData)
            return &patterns[i];
    }
    return NULL;
}

/*
 * Registers a pattern under its user data. Registering the same user data again replaces the
 * pattern; false when the distance is not positive or the table is full.
 */
VPD_EXPORT VBOOL VPatternDetectorRegisterPattern(float iDistance, VVector2 iPosition, int32_t iUserData,
                                                 VVector2 iPositionOffset, float iAngleOffset)
{
    if (!(iDistance > 0.0f))
        return VFALSE;
    RegisteredPattern *slot = FindPattern(iUserData);
    if (slot == NULL)
    {
        for (int i = 0; i < MAX_PATTERNS && slot == NULL; i++)
        {
            if (!patterns[i].used)
                slot = &patterns[i];
        }
    }
    if (slot == NULL)
        return VFALSE;
    slot->used = 1;
    slot->distance = iDistance;
    slot->position = iPosition;
    slot->userData = iUserData;
    slot->positionOffset = iPositionOffset;
    slot->angleOffset = iAngleOffset;
    return VTRUE;
}

VPD_EXPORT VBOOL VPatternDetectorUnregisterPattern(int32_t iUserData)
{
    RegisteredPattern *slot = FindPattern(iUserData);
    if (slot == NULL)
        return VFALSE;
    memset(slot, 0, sizeof(*slot));
    return VTRUE;
}

VPD_EXPORT void VPatternDetectorUnregisterPatterns(void)
{
    memset(patterns, 0, sizeof(patterns));
}

/* Detection needs an accepted licence; it is never accepted here, so nothing is detected. */
VPD_EXPORT int32_t VPatternDetectorDetectPatterns(const VTouch *iTouches, int32_t iTouchCount)
{
    (void)iTouches;
    (void)iTouchCount;
    detectedPatternCount = 0;
    if (!LicenseAccepted())
        return 0;
    return detectedPatternCount;
}

VPD_EXPORT int32_t VPatternDetectorGetDetectedPatternCount(void)
{
    if (!LicenseAccepted())
        return 0;
    return detectedPatternCount;
}

VPD_EXPORT VPattern VPatternDetectorGetDetectedPattern(int32_t iIndex)
{
    VPattern pattern;
    (void)iIndex;
    memset(&pattern, 0, sizeof(pattern));
    return pattern;
}

VPD_EXPORT void VPatternDetectorSetLicense(const char *license)
{
    free(licenseText);
    licenseText = NULL;
    if (license != NULL)
    {
        size_t length = strlen(license);
        licenseText = (char *)malloc(length + 1);
        if (licenseText != NULL)
            memcpy(licenseText, license, length + 1);
    }
}

/* Measuring a triplet of touches is part of detection: refused like the rest. */
VPD_EXPORT VBOOL VPatternDetectorGetPointTripletInfo(const VTouch *iTouches, float *oDistance, VVector2 *oPosition)
{
    (void)iTouches;
    if (oDistance != NULL)
        *oDistance = 0.0f;
    if (oPosition != NULL)
    {
        oPosition->x = 0.0f;
        oPosition->y = 0.0f;
    }
    /* The licence never passes, so no triplet is ever measured. */
    return VFALSE;
}
