/*
 * A LinearLayout that always reports a fixed FrameLayout size to its parent: 85% of the screen
 * width and full parent height. Each constructor computes that size once through Initialize.
 */
using System;
using Android.OS;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Android.Util;
using Android.App;

namespace GarroTra.Android{
    public class MenuLinearLayout : LinearLayout {
        FrameLayout.LayoutParams                localLayoutParams;

        public MenuLinearLayout(Context context) : base(context){
            Initialize();
        }
        public MenuLinearLayout(System.IntPtr javaReference,global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference,transfer){
            Initialize();
        }
        public MenuLinearLayout(Context context , IAttributeSet attrs) : base(context , attrs){
            Initialize();
        }
        public MenuLinearLayout(Context context , IAttributeSet attrs ,int defStyle) : base(context , attrs , defStyle){
            Initialize();
        }

        protected void Initialize(){
            // Rounded to whole pixels from the width at construction time, e.g. 1080 px gives 918;
            // later display changes don't update it.
            int     width                   = (int)Math.Round(Resources.DisplayMetrics.WidthPixels * 0.85f , 0);
            localLayoutParams               = new FrameLayout.LayoutParams(width , FrameLayout.LayoutParams.MatchParent);
        }

        public override ViewGroup.LayoutParams LayoutParameters{
            // Returns the precomputed params rather than the base value, so anything set through
            // the setter is not read back here.
            get { return localLayoutParams; }
            set { base.LayoutParameters     = value; }
        }
    }
}
