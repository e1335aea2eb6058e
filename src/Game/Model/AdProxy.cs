/*
 * Forwards ad-attribution tracking to a private TuneProxy wrapper around TuneSDK. Init starts the
 * SDK and marks the proxy ready, and the Track methods report tutorial completion and purchases.
 * OnApplicationPause measures a new session each time the app resumes.
 */
using System;

using UnityEngine;
using LitJson;
using Core;

namespace Game.Model
{
    public static class AdProxy
    {

        /// <summary>
        /// Set only by Init. Only OnApplicationPause consults it; the Track methods do not.
        /// </summary>
        private static bool m_isInit = false;

        public static void Init()
        {
            TuneProxy.Init();
            m_isInit = true;
        }

        public static void TrackEventTutorial()
        {
            TuneProxy.TrackEventTutorial();
        }

        public static void TrackEventPurchase(double price, string currency, string receipt)
        {
            TuneProxy.TrackEventPurchase(price, currency, receipt);
        }

        public static void OnApplicationPause(bool pauseStatus)
        {
            if (!m_isInit)
            {
                return;
            }

            // Unity passes true when the app is paused and false when it resumes, so a session is
            // measured only on resume.
            if (pauseStatus)
            {
                return;
            }
            TuneProxy.OnApplicationPause(pauseStatus);
        }

        private static class TuneProxy
        {
            private struct Receipt
            {
                public string Store;
                public string TransactionID;
                public string Payload;
            }

            private static readonly string AdvertiserId = "ADVERTISER_ID_PLACEHOLDER";
            private static readonly string ConversionKey = "CONVERSION_KEY_PLACEHOLDER";
            private static readonly string PackageName = "com.example.android_googleplay.MeshiQuestw";

            public static void Init()
            {
                TuneSDK.Tune.Init(AdvertiserId, ConversionKey);
                TuneSDK.Tune.SetPackageName(PackageName);
                TuneSDK.Tune.MeasureSession();
            }

            public static void TrackEventTutorial()
            {
                TuneSDK.Tune.MeasureEvent("tutorial_complete");
            }

            public static void TrackEventPurchase(double price, string currency, string receipt)
            {
                var tuneEvent = new TuneSDK.TuneEvent("purchase");
                tuneEvent.revenue = price;
                tuneEvent.currencyCode = currency;
                if (!String.IsNullOrEmpty(receipt))
                {
                    // The receipt argument is parsed as JSON into Receipt, and only its Payload
                    // field is sent. A null or empty receipt leaves the event without one.
                    tuneEvent.receipt = JsonMapper.ToObject<Receipt>(receipt).Payload;
                }
                // The current Unix time, as text, serves as the event's advertiser reference id.
                tuneEvent.advertiserRefId = "" + Utils.GetNowUnixTime();
                TuneSDK.Tune.MeasureEvent(tuneEvent);
            }

            public static void OnApplicationPause(bool pauseStatus)
            {
                TuneSDK.Tune.MeasureSession();
            }

        }

    }
}
