/*
 * Generic confirm popup driven by an ordered param list: the OK delegate, the Cancel delegate,
 * then title, message, OK caption and cancel caption, each paired with a default key.
 */
using System;
using UnityEngine;


public class PopupOkCancel : PopupBase 
{
	public delegate void Delegate();
	
	private Delegate delegateOk;
	private Delegate delegateCancel;
	
	protected override void Start()
	{
		base.Start();
				
		Build();
	}
	
	private void Build()
	{
		// paramCount walks list indices 0 to 5 in order, so callers must push the params in this
		// sequence.
		int paramCount = 0;
		delegateOk = (Delegate)PopParamsFromList(param, paramCount++);
		delegateCancel = (Delegate)PopParamsFromList(param, paramCount++);
		
		Utils.InitSpriteText(transform, "base/title", GetStringFromParams(paramCount++, "forfeit_title"), true);
		Utils.InitSpriteText(transform, "message", GetStringFromParams(paramCount++, "forfeit_message"));
		Utils.InitSpriteText(transform, "buttonOk/text", GetStringFromParams(paramCount++, "btn_yes"));
		Utils.InitSpriteText(transform, "buttonCancel/text", GetStringFromParams(paramCount++, "btn_no"));
		
	}
	
	private void Ok()
	{
		// The delegate runs before Close; a null delegate throws here and the popup stays open.
		delegateOk();
		Close();
	}
	
	private void Cancel()
	{
		delegateCancel();
		Close();
	}
}
