/*
 * Spawns a floating name label for a city building when it is poked or force-triggered, parents it
 * to the current scene and passes it this trigger and the name token; no further label spawns
 * until NameDestroyed is called.
 */
using UnityEngine;
using UniExtensions;

[RequireComponent(typeof(TouchableEvents))]
public class CityBuildingNameTrigger : MonoBehaviour
{
    public GameObject namePrefab;
    public string nameToken;

    /// <summary>
    /// Set false after each spawn and set true only by NameDestroyed, so repeated pokes are ignored
    /// meanwhile.
    /// </summary>
    private bool canDisplay = true; 

    private void Start()
    {
        GetComponent<TouchableEvents>().Poked += CityBuildingNameTrigger_Poked;
    }

    void CityBuildingNameTrigger_Poked(object sender, System.EventArgs e)
    {
        DisplayText(true);
    }

    void DisplayText(bool fromMouse)
    {
        if (!canDisplay)
        {
            return;
        }

        GameObject theObject = Instantiate(namePrefab) as GameObject;
        theObject.transform.parent = SceneMgr.Instance.GetCurrentScene().transform;
        if (fromMouse)
        {
            // Pokes place the label at the pointer's world x,y; depth is fixed at -10 either way.
            Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            theObject.transform.position = new Vector3(pos.x, pos.y, -10);
        }
        else
        {
            // ForceTrigger has no pointer, so the label centres on the collider's bounds.
            theObject.transform.position = new Vector3(collider.bounds.center.x, collider.bounds.center.y, -10);
        }
        theObject.GetComponent<CityBuildingName>().SetToken(nameToken);
        theObject.GetComponent<CityBuildingName>().trigger = this;
        canDisplay = false;
    }

    public void NameDestroyed()
    {
        canDisplay = true;
    }

    public void Disable()
    {
        gameObject.SetActive(false);
    }

    public void ForceTrigger()
    {
        DisplayText(false);
    }

}
