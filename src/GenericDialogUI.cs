using System;
using UnityEngine;

// for things that have two choices
public class GenericDialogUI : MonoBehaviour
{
    public UILabel titleText;
    public UILabel descText;

    public UILabel leftText;
    public UILabel rightText;
    public UILabel centerText;
    
    public GameObject titleObj;
    public GameObject leftButton;
    public GameObject rightButton;
    
    public UITexture tex;

    public GameObject helpButton;

    public GameObject centerButton;

    public GameObject closeButton;

    private Action rightButtonClicked = null;
    private Action leftButtonClicked = null;
    private Action centerButtonClicked = null;
    private Action closeClicked = null;
    private Action helpClicked = null;

    public void SetHasTitle(bool b)
    {
        titleObj.SetActive(b);
    }

    public void SetTitleToken(string titleToken)
    {
        titleText.text = TextDataMgr.Instance.GetString(titleToken);
    }
    
    public void SetDescriptionToken(string descriptionToken)
    {
        descText.text = TextDataMgr.Instance.GetString(descriptionToken);
    }
    
    public void SetDescriptionString(string descriptionString)
    {
        descText.text = descriptionString;
    }
    
    /// <summary>
    /// Configures left button.
    /// 
    /// Note: It is required to provide a valid "action" to trigger the button's 
    /// event handler(i.e "LeftButtonClicked").
    /// </summary>
    /// <param name="show">If set to <c>true</c> show.</param>
    /// <param name="text">Text.</param>
    /// <param name="action">Action that will be invoked within "LeftButtonClicked" event.</param>
    public void ConfigureLeftButton(bool show, string text, Action action)
    {
        leftButton.SetActive(show);

        // A null text keeps whatever label the prefab already has.
        if (show && text != null)
        {
            this.leftText.text = text;
        }
        
        // A null action is allowed; the click then only closes the dialog and plays the sound.
        this.leftButtonClicked = action;
    }

    /// <summary>
    /// Configures right button.
    /// 
    /// Note: It is required to provide a valid "action" to trigger the button's 
    /// event handler (i.e "RightButtonClicked").
    /// </summary>
    /// <param name="show">If set to <c>true</c> show.</param>
    /// <param name="text">Text.</param>
    /// <param name="action">Action that will be invoked within "RightButtonClicked" event.</param>
    public void ConfigureRightButton(bool show, string text, Action action)
    {
        rightButton.SetActive(show);

        if (show && text != null)
        {
            this.rightText.text = text;
        }

        this.rightButtonClicked = action;
    }

    /// <summary>
    /// Configures center button.
    /// 
    /// Note: It is required to provide a valid "action" to trigger the button's 
    /// event handler (i.e "CenterButtonClicked").
    /// </summary>
    /// <param name="show">If set to <c>true</c> show.</param>
    /// <param name="text">Text.</param>
    /// <param name="action">Action that will be invoked within "CenterButtonClicked" event.</param>
    public void ConfigureCenterButton(bool show, string text, Action action)
    {
        centerButton.SetActive(show);

        if (show && text != null)
        {
            centerText.text = text;
        }

        this.centerButtonClicked = action;
    }

    public void SetCloseCallback(Action action)
    {
        closeClicked = action;
    }

    public void LeftButtonClicked()
    {
        // self-close
        Destroy(this.gameObject);

        if (this.leftButtonClicked != null)
        {
            this.leftButtonClicked();
        }

        HUDMgr.Instance.PlayClickOn();
    }

    public void RightButtonClicked()
    {
        //self close
        Destroy(this.gameObject);

        if (this.rightButtonClicked != null)
        {
            this.rightButtonClicked();
        }

        HUDMgr.Instance.PlayClickOn();
    }

    public void CenterButtonClicked()
    {
        //self close
        Destroy(this.gameObject);

        if (this.centerButtonClicked != null)
        {
            this.centerButtonClicked();
        }

        HUDMgr.Instance.PlayClickOn();

    }

    public void CloseClicked()
    {
        // Same ordering as the choice buttons: the close callback still runs after Destroy is
        // requested.
        Destroy(this.gameObject);

        if (this.closeClicked != null)
        {
            this.closeClicked();
        }

        // Closing plays the off sound, unlike the three choice buttons.
        HUDMgr.Instance.PlayClickOff();
    }

    // if showing is set to false, it still may call the callback
    public void ConfigureHelpButton(bool showing, Action callback)
    {
        // The callback is stored even when hidden or when no help button is assigned.
        this.helpClicked = callback;

        if(helpButton)
        {
            this.helpButton.SetActive(showing);
        }
    }

    /// <summary>
    /// Help does not close the dialog; with no callback set it falls back to the FAQ screen.
    /// </summary>
    public void HelpClicked()
    {
        if (this.helpClicked != null)
        {
            this.helpClicked();
        }
        else
        {
            BeatniksHelpshiftMgr.Instance.ShowFAQs();
        }
    }

    public void SetTexture(Texture2D tex)
    {
        this.tex.mainTexture = tex;
    }

    void OnEnable()
    {
        // The HUD or its toast root may be missing, and then toasts are not blocked.
        if (HUDMgr.Instance && HUDMgr.Instance.toastRoot)
        {
            HUDMgr.Instance.toastRoot.AddBlocker(this.gameObject);
        }

        TimeMgr.Instance.AddMinigamePauser(this);
    }

    /// <summary>
    /// Undoes what OnEnable registered, so toasts and minigames resume only once the dialog is
    /// really gone.
    /// </summary>
    void OnDestroy()
    {
        if (HUDMgr.Instance && HUDMgr.Instance.toastRoot)
        {
            HUDMgr.Instance.toastRoot.RemoveBlocker(this.gameObject);
        }

        // The time manager may already be torn down at scene or app shutdown, so it is checked
        // here but not in OnEnable.
        if (TimeMgr.Instance)
        {
            TimeMgr.Instance.RemoveMinigamePauser(this);
        }
    }
    
    void Update()
    {
        // close the window if the back button was pressed
        if(Utl.DidPerformValidBackAction(closeButton))
        {
            CloseClicked();
        }
    }
}
