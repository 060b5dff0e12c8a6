/*
 * Shows a confirmation popup with a message, an optional item icon and, when FixedQuantity is
 * false, a quantity selector limited to the range 1 to ItemQuantityMax. SetUp records a caller
 * object and a method name and wires the buttons. Confirm then submits any typed quantity and
 * sends ItemQuantity to the caller through SendMessage. Both buttons use the CanClick flag so each
 * one acts only once before the popup closes.
 */
using UnityEngine;
using System;

public class GenericConfirm : BasePopupConfirm
{
    public int ItemQuantity = 1;
    public int ItemQuantityMax = 1;
    public GameObject QuantitySelector;
    public GameObject BtnMinus;
    public GameObject BtnPlus;


    public GameObject Quantity;

    public GameObject QuantityOnIcon;
    public GameObject QuantityOnSelector;
    public UISprite SprtItemIcon;
    public UILabel TxtMessage;
    public UIInput InpItemQuantity;
    public bool FixedQuantity = true;
    public bool ShowQuantityOnIcon = false;

    /// <summary>
    /// The caller and the method name are kept only for the SendMessage call in OnConfirm.
    /// </summary>
    private GameObject caller;
    private string onConfirm;

    public void SetUp(UISprite sprtItemIcon, string message, GameObject caller, string onConfirm, bool isHideCanCelBtn = false)
    {
        this.caller = caller;
        this.onConfirm = onConfirm;
        // With an icon, the message is narrowed to 400 and moved to x -80 to make room for it;
        // without one, it spans 600 from x -300.
        if (sprtItemIcon != null)
        {
            SprtItemIcon.atlas = sprtItemIcon.atlas;
            SprtItemIcon.spriteName = sprtItemIcon.spriteName;
            SprtItemIcon.MakePixelPerfect();
            NGUITools.SetActive(SprtItemIcon.gameObject, true);
            TxtMessage.width = 400;
            TxtMessage.transform.localPosition = new Vector3(-80, TxtMessage.transform.localPosition.y, TxtMessage.transform.localPosition.z);
        }
        else
        {
            TxtMessage.width = 600;
            TxtMessage.transform.localPosition = new Vector3(-300, TxtMessage.transform.localPosition.y, TxtMessage.transform.localPosition.z);
        }


        TxtMessage.text = message.ToString();

        // The selector is shown only for a variable quantity; its plus and minus buttons and any
        // UIInput children under Quantity are seeded with the starting ItemQuantity.
        if (!FixedQuantity)
        {
            NGUITools.SetActiveSelf(QuantitySelector, true);
            UIEventListener.Get(BtnPlus).onClick += onPlus;
            UIEventListener.Get(BtnMinus).onClick += onMinus;

            foreach (Transform child in Quantity.transform)
            {
                if (child.GetComponent<UIInput>() != null)
                {
                    child.GetComponent<UIInput>().value = ItemQuantity.ToString();
                    EventDelegate.Set(child.GetComponent<UIInput>().onSubmit, OnInputSubmit);
                }
            }
        }
        else
        {
            NGUITools.SetActive(QuantityOnSelector, false);
        }

        // This icon label is set only here; updateQuantityText does not refresh it after plus,
        // minus or typed input.
        if (ShowQuantityOnIcon)
        {
            NGUITools.SetActive(QuantityOnIcon, true);
            if (QuantityOnIcon.GetComponent<UILabel>() != null)
            {
                QuantityOnIcon.GetComponent<UILabel>().text = ItemQuantity.ToString();
            }
        }


        if (isHideCanCelBtn)
        {
            BtnCancel.SetActive(false);
        }
        else
        {
            BtnCancel.SetActive(true);
            UIEventListener.Get(BtnCancel).onClick += OnCancel;
        }

        UIEventListener.Get(BtnConfirm).onClick += OnConfirm;
    }

    /// <summary>
    /// Increases the quantity only while it is below ItemQuantityMax.
    /// </summary>
    private void onPlus(GameObject go)
    {
        if (ItemQuantity < ItemQuantityMax)
        {
            ItemQuantity++;
            updateQuantityText();
        }
    }

    /// <summary>
    /// The quantity never drops below 1.
    /// </summary>
    private void onMinus(GameObject go)
    {
        if (ItemQuantity > 1)
        {
            ItemQuantity--;
            updateQuantityText();
        }
    }


    void OnCancel(GameObject go)
    {
        if (CanClick)
        {
            CanClick = false;

            if (GetComponent<UIPopUp>() != null)
            {
                // Closes this popup, keeps the parent popup open and enables the parent again.
                GetComponent<UIPopUp>().WillCloseParentPopup = false;
                GetComponent<UIPopUp>().WillEnableParentOnClose = true;
                GetComponent<UIPopUp>().OnClose(go);
            }
        }
    }

    void OnConfirm(GameObject go)
    {
        if (CanClick)
        {
            CanClick = false;

            if (!FixedQuantity)
            {
                foreach (Transform child in Quantity.transform)
                {
                    if (child.GetComponent<UIInput>() != null)
                    {
                        // Submitting before sending applies typed text that has not been submitted
                        // yet. It reads UIInput.current, so this child is made current for the call.
                        UIInput previousInput = UIInput.current;
                        UIInput.current = child.GetComponent<UIInput>();
                        OnInputSubmit();
                        UIInput.current = previousInput;
                    }
                }
            }

            // DontRequireReceiver means a missing method on the caller raises no error, and the
            // popup still closes.
            caller.SendMessage(onConfirm, ItemQuantity, SendMessageOptions.DontRequireReceiver);

            GetComponent<UIPopUp>().OnClose(go);


        }
    }

    private void OnInputSubmit()
    {
        // Empty or non-numeric text leaves ItemQuantity unchanged and sets CanClick back to true.
        if (UIInput.current != null && !UIInput.current.value.Equals(string.Empty))
        {
            string input = UIInput.current.value;
            int result = 0;
            if (int.TryParse(input, out result))
            {
                // Clamps the value to the range 1 to max: with a max of 5, "999" gives 5, and "0"
                // or "-3" gives 1.
                if (result > ItemQuantityMax)
                {
                    ItemQuantity = ItemQuantityMax;
                }
                else
                {
                    ItemQuantity = result;
                }

                if (ItemQuantity < 1) ItemQuantity = 1;

                updateQuantityText();
                return;
            }
        }

        CanClick = true;
    }

    /// <summary>
    /// Writes the quantity into every UILabel and UIInput directly under Quantity, keeping both
    /// displays in step.
    /// </summary>
    private void updateQuantityText()
    {
        foreach (Transform child in Quantity.transform)
        {
            if (child.GetComponent<UILabel>() != null)
            {
                child.GetComponent<UILabel>().text = ItemQuantity.ToString();
            }

            if (child.GetComponent<UIInput>() != null)
            {
                child.GetComponent<UIInput>().value = ItemQuantity.ToString();
            }
        }
    }
}
