using Castle.Serialization;
using Castle.Units;
using UnityEngine;

namespace Castle
{
    /// <summary>
    /// A component responsible for managing viewport-related operations.
    /// Provides functionality to manage viewport zoom factor, screen size, resolution, 
    /// and events related to viewport state changes. It also offers methods for transforming
    /// positions between Castle space and Unity window or input coordinate systems.
    /// </summary>
    public class cuiViewport : cuiManagedObject, iSerializable
    {
        private bool useUnityDPI;
        public event ViewportEvent onViewportZoomFactorEvent;

        /// <summary>
        /// The region currently covered by the viewport.
        /// </summary>
        protected Regioni viewportRegion = new Regioni(0, 0, Screen.width, Screen.height);

        /// <summary>
        /// Zoom factor of the viewport.
        /// </summary>
        protected float viewportZoomFactor = 1f;

        /// <summary>
        /// Center point of the viewport.
        /// </summary>
        protected Vector2i castleSpaceCenter = new Vector2i((int)(Screen.width / 2f), (int)(Screen.height / 2f));

        /// <summary>
        /// Ratio of the screen size to the viewport region size.
        /// </summary>
        protected Vector2f ratio = new Vector2f(1f, 1f);

        /// <summary>
        /// Dots per inch of the viewport.
        /// </summary>
        protected float dpi = 96f;

        /// <summary>
        /// Resolution of the viewport.
        /// </summary>
        protected Vector2i resolution = new Vector2i(1, 1);

        /// <summary>
        /// The size of the screen.
        /// </summary>
        protected Vector2i screenSize = new Vector2i(Screen.width, Screen.height);

        /// <summary>
        /// Constructor that initializes the viewport.
        /// </summary>
        public cuiViewport()
        {
        }

        /// <summary>
        /// Updates the viewport.
        /// </summary>
        public virtual void update()
        {
        }

        /// <summary>
        /// Sets up the viewport before drawing.
        /// </summary>
        public virtual void preDraw()
        {
        }

        /// <summary>
        /// Transforms a point from Unity input space to Castle space.
        /// </summary>
        public Vector2i transformUnityInputToCastleSpace(Vector2i inputPosition)
        {
            // Input coordinates have their origin at the bottom, so y is flipped against the
            // resolution height before the window transform. Example: with a resolution height of
            // 768, input y 100 becomes window y 668.
            return transformUnityWindowToCastleSpace(new Vector2i(inputPosition.x, Resolution.y - inputPosition.y));
        }

        /// <summary>
        /// Transforms a point from Unity window space to Castle space.
        /// </summary>
        public Vector2i transformUnityWindowToCastleSpace(Vector2i positionUnity)
        {
            Vector2i offset = positionUnity - ViewportRegion.Position;
            Vector2i result = offset / ViewportZoomFactor;
            result = new Vector2i(result * Ratio);
            Vector2i scaledScreen = new Vector2i(ScreenSize) / ViewportZoomFactor;
            // Subtracting half the zoom-scaled screen makes the screen centre line up with
            // CastleSpaceCenter. Example: screen 1024x768 at zoom 2 gives a half of 256x192.
            result = result - scaledScreen / 2f + CastleSpaceCenter;
            return result;
        }

        /// <summary>
        /// Transforms a point from Castle space to Unity window space.
        /// </summary>
        public Vector2i transformCastleSpaceToUnityWindow(Vector2i windowPosition)
        {
            // This undoes transformUnityWindowToCastleSpace step by step in reverse order: centre
            // shift, then ratio, then zoom, then region offset.
            Vector2i scaledScreen = new Vector2i(ScreenSize) / ViewportZoomFactor;
            windowPosition = windowPosition + scaledScreen / 2f - CastleSpaceCenter;
            // Dividing by Ratio here mirrors the multiply on the forward path, so a round trip
            // only loses what the integer vectors round away.
            windowPosition = new Vector2i(windowPosition / Ratio);
            return windowPosition * ViewportZoomFactor + ViewportRegion.Position;
        }

        /// <summary>
        /// Transforms a point from Castle space to Unity input space.
        /// </summary>
        public Vector2i transformCastleSpaceToUnityInput(Vector2i windowPosition)
        {
            Vector2i result = transformCastleSpaceToUnityWindow(windowPosition);
            // Mirrors the flip in transformUnityInputToCastleSpace, so both directions agree on
            // the same resolution height.
            result.y = Resolution.y - result.y;
            return result;
        }

        /// <summary>
        /// Gets or sets the zoom factor of the viewport.
        /// </summary>
        public float ViewportZoomFactor
        {
            get
            {
                return viewportZoomFactor;
            }
            set
            {
                // Zero is rejected because the transforms divide by this factor. Setting the same
                // value again raises no event.
                if (viewportZoomFactor != value && value != 0f)
                {
                    viewportZoomFactor = value;
                    if (onViewportZoomFactorEvent != null)
                    {
                        onViewportZoomFactorEvent(this);
                    }
                }
            }
        }

        /// <summary>
        /// The event to be triggered when the resolution of the viewport changes.
        /// </summary>
        public event Defines.OnPositionDelegate OnResolutionChange;

        /// <summary>
        /// Gets or sets the resolution of the viewport.
        /// </summary>
        public Vector2i Resolution
        {
            get
            {
                return resolution;
            }
            set
            {
                // The change is worked out before the field is written, because afterwards old and
                // new would compare equal. The value is always stored, but the event fires only on
                // a real change.
                bool changed = resolution != value;
                resolution = value;
                if (changed && OnResolutionChange != null)
                {
                    OnResolutionChange(resolution);
                }
            }
        }

        /// <summary>
        /// Gets or sets the dots per inch (DPI) of the viewport.
        /// </summary>
        public float DPI
        {
            get
            {
                // Screen.dpi can report 0 when the platform does not know its density, so the
                // stored dpi is used as the fallback.
                if (useUnityDPI && Screen.dpi != 0f)
                {
                    return Screen.dpi;
                }
                return dpi;
            }
            set
            {
                dpi = value;
            }
        }

        /// <summary>
        /// Specifies whether Unity's DPI should be used or not.
        /// </summary>
        public bool UseUnityDPI
        {
            get
            {
                return useUnityDPI;
            }
            set
            {
                useUnityDPI = value;
            }
        }

        /// <summary>
        /// Gets or sets the viewport region.
        /// </summary>
        public Regioni ViewportRegion
        {
            get
            {
                return viewportRegion;
            }
            set
            {
                // The region is compared field by field, so the ratio is recalculated and the
                // event raised only when something actually differs.
                if (viewportRegion.x != value.x || viewportRegion.y != value.y || viewportRegion.width != value.width || viewportRegion.height != value.height)
                {
                    viewportRegion = value;
                    // The ratio depends on the region, so it has to be refreshed before listeners
                    // run. Otherwise they could read a stale Ratio through the transforms.
                    calculateRatio();
                    if (OnViewportRegionChange != null)
                    {
                        OnViewportRegionChange(viewportRegion);
                    }
                }
            }
        }

        /// <summary>
        /// The event to be triggered when the viewport region changes.
        /// </summary>
        public event Defines.OnRegionDelegate OnViewportRegionChange;

        /// <summary>
        /// The event to be triggered when the castle space center changes.
        /// </summary>
        public event ViewportEvent onCastleSpaceCenterEvent;

        /// <summary>
        /// Gets or sets the center point of the viewport in Castle space.
        /// </summary>
        public Vector2i CastleSpaceCenter
        {
            get
            {
                return castleSpaceCenter;
            }
            set
            {
                if (castleSpaceCenter != value)
                {
                    castleSpaceCenter = value;
                    if (onCastleSpaceCenterEvent != null)
                    {
                        onCastleSpaceCenterEvent(this);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the ratio of the screen size to the viewport region size.
        /// </summary>
        public Vector2f Ratio
        {
            get
            {
                return ratio;
            }
        }

        /// <summary>
        /// The event to be triggered when the screen size changes.
        /// </summary>
        public event Defines.OnPositionDelegate onScreenSizeChange;

        /// <summary>
        /// Gets or sets the size of the screen.
        /// </summary>
        public Vector2i ScreenSize
        {
            get
            {
                return screenSize;
            }
            set
            {
                if (screenSize != value)
                {
                    screenSize = value;
                    // The ratio is recalculated before the event, as in ViewportRegion, so
                    // handlers see a consistent Ratio.
                    calculateRatio();
                    if (onScreenSizeChange != null)
                    {
                        onScreenSizeChange(screenSize);
                    }
                }
            }
        }

        /// <summary>
        /// Calculates the ratio of the screen size to the viewport region size.
        /// </summary>
        private void calculateRatio()
        {
            // Example: a 1024 screen over a 512-wide region gives a ratio of 2. A region with zero
            // width or height gives an infinite or NaN ratio.
            ratio.x = (float)screenSize.x / (float)ViewportRegion.width;
            ratio.y = (float)screenSize.y / (float)ViewportRegion.height;
        }
    }
}
