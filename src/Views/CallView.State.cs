/*
 * Holds call-page state: a height, an address and a latitude/longitude pair that only this
 * assembly can assign, plus a list of pin models.
 */
using System;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Syncfusion.XForms.Buttons;
using Xamarin.Forms.GoogleMaps.Bindings;
using IPatient.ViewModels;

namespace IPatient.Views
{
    public partial class CallView : ContentPage
    {
        public double Height { get; internal set; }
        public string address { get; internal set; }
        public double myLat { get; internal set; }
        public double myLong { get; internal set; }

        /// <summary>
        /// Starts empty, so reads before any pin is added find no entries.
        /// </summary>
        List<PinModel> pinslist = new List<PinModel>();
    }
}
