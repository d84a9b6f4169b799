/*
 * A touchable button that opens a dialog offering a rewarded video. When the ad manager raises
 * OnGiveAdReward, it spawns that many premium currency pieces at the button through the minigame.
 */
using UnityEngine;
using System;

public class RewardedVideoButton : Touchable {

    public Minigame minigame;

    // Use this for initialization
    public override void Start () {
        base.Start();
        // When no manager instance exists, no subscription is made; OnDestroy repeats the same
        // check before removing the handler.
        if(BeatniksChartboostMgr.Instance)
            BeatniksChartboostMgr.Instance.OnGiveAdReward += AwardPremiumCurrency;
    }
    public override void OnDestroy()
    {
        base.OnDestroy();
        if (BeatniksChartboostMgr.Instance)
            BeatniksChartboostMgr.Instance.OnGiveAdReward -= AwardPremiumCurrency;
    }

    protected override void OnTouchStart()
    {
        
    }
    protected override void OnTouchCancel()
    {

    }
    protected override void OnTouchConfirm()
    {
        // When HasAdsToDisplay returns false, ShowVideoInterstitial is called at once and no
        // dialog is built.
        if (BeatniksChartboostMgr.Instance.HasAdsToDisplay() == false)
        {
            BeatniksChartboostMgr.Instance.ShowVideoInterstitial();
            return;
        }

        GameObject dialog = HUDMgr.Instance.CreateGenericDialog(HUDMgr.Instance.GetPositiveDialogPrefab(true));
        GenericDialogUI ui = dialog.GetComponent<GenericDialogUI>();
        ui.SetTitleToken("video_ad_title");
        int premium = DataMgr.Instance.GetFileArray("global").GetTaggedInt("premium_currency_per_ad");
        // Every %0 in video_ad_body is replaced with the global premium_currency_per_ad value, so
        // a value of 5 puts the number 5 in the text.
        ui.SetDescriptionString(TextDataMgr.Instance.GetString("video_ad_body").Replace("%0", premium.ToString()));

        //not used
        ui.ConfigureLeftButton(false, null, null);
        ui.ConfigureRightButton(false, null, null);
        ui.ConfigureCenterButton(true, TextDataMgr.Instance.GetString("text_yes"), () => { BeatniksChartboostMgr.Instance.ShowVideoInterstitial(); });
        ui.SetCloseCallback(() => { });
    }

    private void AwardPremiumCurrency(int count)
    {
        minigame.SpawnPremiumCurrency(count, gameObject);
    }
}
