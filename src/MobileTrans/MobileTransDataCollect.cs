/*
 * Forwards data-collection events to ProductClient counters and reports two front-place values.
 * CollectData picks the ProductClient call from the collection type. The register and buy front
 * places both start as NoPlace. The RegisterPlace and BuyPlace properties store new values, and
 * the two override methods return whatever is stored at the time they are called.
 */
using System;
using MonoMac.ObjCRuntime;
using MonoMac.Foundation;
using MonoMac.AppKit;
using MonoMac.CoreAnimation;
using MonoMac.CoreGraphics;
using MonoMac.AudioUnit;
using MonoMac.AudioToolbox;

using MobileTrans;
using MobileTrans.UI;

namespace MobileTrans
{
	public class MobileTransDataCollect : TransfaceDataCollectDelegate
	{
		/// <summary>
		/// Returned by RegisterOrderFrontPlace, and NoPlace until RegisterPlace is assigned.
		/// </summary>
		FunctionOrderFrontPlace _nRegisterFrontPlace;
		FunctionOrderFrontPlace _nBuyFrontPlace;

		public MobileTransDataCollect ()
		{
			_nRegisterFrontPlace = FunctionOrderFrontPlace.NoPlace;
			_nBuyFrontPlace = FunctionOrderFrontPlace.NoPlace;
		}

		public FunctionOrderFrontPlace RegisterPlace
		{
			get
			{
				return _nRegisterFrontPlace;
			}
			set
			{
				if (value != _nRegisterFrontPlace) {
					_nRegisterFrontPlace = value;
				}
			}
		}

		public FunctionOrderFrontPlace BuyPlace
		{
			get
			{
				return _nBuyFrontPlace;
			}
			set
			{
				if (value != _nBuyFrontPlace) {
					_nBuyFrontPlace = value;
				}
			}
		}

		// TransfaceDataCollectDelegate function override
		public override void CollectData (String target, String key, DataCollectType type)
		{
			// Each known type maps to one ProductClient call with the same target and key, for
			// example MasterPageDataCollect goes to AutoCreatedIncreaseDataCollect.
			switch(type)
			{
			case DataCollectType.SimpleDataCollect:
				Syromex.GARNOVO.ProductClient.CommIncreaseDataCollect (target, key);
				break;
			case DataCollectType.MasterPageDataCollect:
				Syromex.GARNOVO.ProductClient.AutoCreatedIncreaseDataCollect (target, key);
				break;
			case DataCollectType.CustomStringDataCollect:
				Syromex.GARNOVO.ProductClient.CustomStringDataCollect (target, key);
				break;
			// Any other DataCollectType value makes no call and raises no error.
			default:
				break;
			}
		}

		/// <summary>
		/// Reads the field at call time, so a later RegisterPlace assignment changes what callers
		/// see.
		/// </summary>
		public override FunctionOrderFrontPlace RegisterOrderFrontPlace()
		{
			return _nRegisterFrontPlace;
		}
        
		public override FunctionOrderFrontPlace BuyOrderFrontPlace()
		{
			return _nBuyFrontPlace;
		}
	}
}
