using UnityEngine;

// Turns on and off art for the BillboardLinker (which swaps childrens' art and onclicks for momentary custom skin billboards).
public class CityBillboard : MonoBehaviour
{
    public GameObject[] billboardArts;
    public RewardedVideoButton rewardedVideoButton;
    bool showingArt;

	void Start()
	{
        UpdateArt();
	}

    void Update()
    {
        UpdateArt();
    }

    void UpdateArt()
    {
        bool has_ads = BeatniksChartboostMgr.Instance.HasAdsToDisplay();

        if (has_ads == showingArt)
            return;

        showingArt = has_ads;

        if (billboardArts.Length > 0)
        {
            // When ads appear one art is chosen at random; when they go, every art is switched
            // off.
            int patIndex = UnityEngine.Random.Range(0, billboardArts.Length);

            for (int ii = 0; ii < billboardArts.Length; ++ii)
            {
                billboardArts[ii].SetActive(false);
            }

            if (showingArt)
            {
                billboardArts[patIndex].SetActive(true);
            }
        }
    }
}
