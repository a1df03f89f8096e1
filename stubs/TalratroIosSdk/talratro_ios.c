/* Stand-in for the Talratro iOS SDK's native entry points (an ad service that can't run here), which
   TalratroUnityPluginiOS imports from "__Internal". Each prints the call with its arguments and keeps
   the state that the queries answer. Built into lib__Internal.so by TalratroIosSdk.targets. */
#include <stdio.h>

static int initialized, interstitialReady, rewardedReady;

#define PRINT(...) (printf("[TalratroiOS] " __VA_ARGS__), printf("\n"), fflush(stdout))

void TalratroSetUnityReceiver(const char *name) { PRINT("TalratroSetUnityReceiver(%s)", name); }

void TalratroInit(int accountId, int appId, int shareGeoLocation, int testMode, int isCoppa)
{
    PRINT("TalratroInit(%d, %d, %d, %d, %d)", accountId, appId, shareGeoLocation, testMode, isCoppa);
    initialized = 1;
}

int TalratroIsSdkInitialized(void) { PRINT("TalratroIsSdkInitialized()"); return initialized; }

void TalratroCreateBanner(const char *configId, int width, int height, int placement, int autoRefresh, int video)
{
    PRINT("TalratroCreateBanner(%s, %d, %d, %d, %d, %d)", configId, width, height, placement, autoRefresh, video);
}

void TalratroDestroyBanner(void) { PRINT("TalratroDestroyBanner()"); }

void TalratroLoadInterstitial(const char *configId, int adFormatCode)
{
    PRINT("TalratroLoadInterstitial(%s, %d)", configId, adFormatCode);
    interstitialReady = 1;
}

int TalratroIsInterstitialReady(void) { PRINT("TalratroIsInterstitialReady()"); return interstitialReady; }
void TalratroShowInterstitial(void) { PRINT("TalratroShowInterstitial()"); interstitialReady = 0; }

void TalratroLoadRewarded(const char *configId) { PRINT("TalratroLoadRewarded(%s)", configId); rewardedReady = 1; }
int TalratroIsRewardedReady(void) { PRINT("TalratroIsRewardedReady()"); return rewardedReady; }
void TalratroShowRewarded(void) { PRINT("TalratroShowRewarded()"); rewardedReady = 0; }

void TalratroSetTestMode(int testMode) { PRINT("TalratroSetTestMode(%d)", testMode); }
void TalratroShareGeoLocation(int shouldShare) { PRINT("TalratroShareGeoLocation(%d)", shouldShare); }
void TalratroSetGlobalOrtbConfig(const char *targetingParams) { PRINT("TalratroSetGlobalOrtbConfig(%s)", targetingParams); }
void TalratroSetGdprConsentString(const char *consent) { PRINT("TalratroSetGdprConsentString(%s)", consent); }
void TalratroSetSubjectToGdpr(int gdprConsent) { PRINT("TalratroSetSubjectToGdpr(%d)", gdprConsent); }
void TalratroSetSubjectToCoppa(int coppaConsent) { PRINT("TalratroSetSubjectToCoppa(%d)", coppaConsent); }
