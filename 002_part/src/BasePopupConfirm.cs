/*
 * Screen base that holds references to a cancel and a confirm button.
 */
using UnityEngine;

public class BasePopupConfirm : BasicScreen
{
	public GameObject BtnCancel;
	public GameObject BtnConfirm;
}
