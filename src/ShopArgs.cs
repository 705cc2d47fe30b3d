/*
 * Carries a shop deal's window type, total price and success callback.
 */
using System;

public class ShopArgs : EventArgs {

	public Window.Type type;
	public float price;

	public Action<bool> success;

	public ShopArgs(Window.Type type, float price, Action<bool> success) {
		this.type = type;
		this.price = price;
		this.success = success;
	}

}
