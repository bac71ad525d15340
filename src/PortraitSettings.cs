/*
 * Holds per-context zoom factors and offsets for a portrait, picked by the Context passed to
 * GetZoom or GetOffset.
 */
using UnityEngine;

public class PortraitSettings : MonoBehaviour 
{
	public enum Context
	{
		None,
		Tab,
		RingMenu,
		Details,
	}
	
	public float TabZoom = 1.0f;
	public float RingMenuZoom = 1.0f;
	public float DetailsZoom = 1.0f;
	
	public Vector3 TabOffset;
	public Vector3 RingMenuOffset;
	public Vector3 DetailsOffset;
	
	public struct RestoreState
	{
		public int PrevRenderLayer;
		public Vector3 PrevRenderPlaneScale;
	}
	
	public float GetZoom(Context context)
	{
		switch(context)
		{
		case Context.Tab: return TabZoom;
		case Context.RingMenu: return RingMenuZoom;
		case Context.Details: return DetailsZoom;
		}
		// Context.None or any unlisted value falls back to a neutral zoom of 1.
		return 1.0f;
	}
	
	public Vector3 GetOffset(Context context)
	{
		switch(context)
		{
		case Context.RingMenu: return RingMenuOffset;
		case Context.Details: return DetailsOffset;
		case Context.Tab: return TabOffset;
		}
		// Context.None or any unlisted value gets no offset.
		return Vector3.zero;
	}
};
