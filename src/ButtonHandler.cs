/*
 * Overridable hooks a button calls; returning true from Handle makes the button skip that action's
 * sound and execution.
 */
using UnityEngine;

public class ButtonHandler : BaseClass {
	public virtual bool Handle(MyButton.ActionInfo action) {
		return false;
	}
	
	public virtual void HandleOver(MyButton.ActionInfo action) {}
	
	public virtual void HandleOut(MyButton.ActionInfo action) {}
}
