/*
 * Computes and publishes the full-screen backdrop image used by environment shaders whenever the
 * active camera changes. SetupNewCamera is the entry point. It first restores the outgoing
 * camera's toggled objects. It then gets a CameraDataCache, built once per CameraSettings and
 * reused, holding the screen-size geometry derived from the follow camera's pan limit. From that
 * it picks manual or raycast-based stretch and offset and writes them, with the textures, as
 * global shader values that every material in the list reads. If the backdrop is disabled, the
 * materials are switched off instead.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

namespace fenlarix.rip
{
    /// <summary>
    /// Per-camera geometry and textures computed by CreateCameraDataCache; once attached to a
    /// CameraSettings it is returned unchanged on later activations.
    /// </summary>
    public sealed class CameraDataCache
    {
        /// <summary>
        /// The camera being switched to.
        /// </summary>
        public Camera cam;
        /// <summary>
        /// The new camera's own FollowCamera, or the CameraDirector's one when it has none.
        /// </summary>
        public FollowCamera followCam;
        public Camera sceneCam;
        public CameraSettings settings;

        /// <summary>
        /// The settings' texture when one is assigned, otherwise the follow camera's.
        /// </summary>
        public Texture backdrop;
        public Texture shadowBackdrop;

        /// <summary>
        /// Fraction of the texture covered, in UV units, and where that region starts; both go
        /// straight to the _ImageStretch and _ImageOffset globals.
        /// </summary>
        public Vector2 imageStretch;
        public Vector2 imageOffset;
        /// <summary>
        /// Ratio of the pan-widened view to the plain view; 1 when the pan limit is 0.
        /// </summary>
        public float horizontalWidthFromPanLimit;
        /// <summary>
        /// Texture-space width of one unpanned screen, 1 / horizontalWidthFromPanLimit: a ratio of
        /// 2 gives 0.5, and defaultScreenWidthOffset then centres it at 0.25.
        /// </summary>
        public float oneScreenWidth;
        public float oneScreenHeight;
        public float defaultScreenWidthOffset;
        public float defaultScreenHeightOffset;
    }

    public sealed class CameraUtilities
    {
        /// <summary>
        /// Reference backdrop aspect; with a 16:9 camera, oneScreenHeight = 1.333 / 1.778 = 0.75
        /// and defaultScreenHeightOffset = 0.125.
        /// </summary>
        public static float DefaultBackdropAspectRatio = 4f / 3f;
        /// <summary>
        /// A null texture leaves the existing global untouched, so the previous camera's image
        /// stays bound.
        /// </summary>
        public static void SetBackgroundTextures( Texture bg, Texture shadowBg, List< SetupEnvironmentMaterial > setupMaterials )
        {
            if ( bg != null )
                Shader.SetGlobalTexture( "_BackgroundImage", bg );
            if ( shadowBg != null )
                Shader.SetGlobalTexture( "_BackgroundShadowImage", shadowBg );

            EnableBackdrops( setupMaterials, true );
        }
        public static void EnableBackdrops( List< SetupEnvironmentMaterial > setupMaterials, bool enable )
        {
            foreach ( var mat in setupMaterials ) {
                if ( enable ) {
                    mat.TurnOnBackgroundImage();
                } else {
                    mat.TurnOffBackgroundImage();
                }
            }
        }
        /// <summary>
        /// These two globals are read by every shader that samples _BackgroundImage.
        /// </summary>
        public static void SetBackgroundTextureStretchOffset( Vector2 imageStretch, Vector2 imageOffset )
        {
            Shader.SetGlobalVector( "_ImageStretch", imageStretch );
            Shader.SetGlobalVector( "_ImageOffset", imageOffset );
        }

        /// <summary>
        /// 2·near/m00 is the near-plane width for a perspective matrix. Adding 2·panLimit, dividing
        /// by aspect and by 2·near gives the tangent of half the widened vertical angle, which is
        /// compared with the camera's own fieldOfView. With panLimit 0 the two tangents match and
        /// the result is 1.
        /// </summary>
        public static float GetNewHorizontalWidthFromPanLimit( Camera cam, float cameraPanLimit )
        {
            var projectionMat = cam.projectionMatrix;
            float camHeight = 2.0f * cam.nearClipPlane / projectionMat.m00;
            float right = -camHeight / 2.0f;
            float left = right + camHeight;

            var halfFov = cam.fieldOfView;

            var newLeft = 2.0f * ( Mathf.Atan( ( 2 * cameraPanLimit + left - right ) / cam.aspect / ( 2 * cam.nearClipPlane ) ) * 180.0f / Mathf.PI );
            var result = Mathf.Tan( newLeft * Mathf.PI / 360 ) / Mathf.Tan( halfFov * Mathf.PI / 360 );

            return result;
        }

        static private CameraDataCache CreateCameraDataCache( Camera sceneCam, Camera newCam )
        {
            // Returns null when either camera is missing; SetupNewCamera reads cache fields
            // directly afterwards.
            if ( sceneCam == null ||  newCam == null ) {
                return null;
            }

            var settings = newCam.GetComponent<CameraSettings>();
            if ( settings != null && settings.Cache != null ) {
                // Already been created so just return
                return settings.Cache;
            }

            var cache = new CameraDataCache();
            if ( settings ) {
                // Attaching before filling is harmless because the fields are set below in the
                // same call.
                settings.Cache = cache;
            }

            var director = CameraDirector.director;
            cache.cam = newCam;
            cache.sceneCam = sceneCam;
            cache.settings = settings;
            cache.followCam = newCam.GetComponent<FollowCamera>();
            if ( cache.followCam == null ) {
                cache.followCam = director.followCam;
            }

            // Without a follow camera, all geometry fields stay zero and the stretch stays zero.
            if ( cache.followCam ) {
                cache.backdrop = ( cache.settings == null || cache.settings.BackgroundImage == null ) ? cache.followCam.BackgroundImage : cache.settings.BackgroundImage;
                cache.shadowBackdrop = ( cache.settings == null || cache.settings.BackgroundShadowImage == null ) ? cache.followCam.BackgroundShadowImage : cache.settings.BackgroundShadowImage;

                cache.imageStretch = new Vector2( 1f, 1f );
                cache.imageOffset = Vector2.zero;
                cache.horizontalWidthFromPanLimit = GetNewHorizontalWidthFromPanLimit( cache.followCam.cam, cache.followCam.CameraPanLimit );
                cache.oneScreenWidth = 1.0f / cache.horizontalWidthFromPanLimit;

                cache.oneScreenHeight = ( DefaultBackdropAspectRatio / cache.cam.aspect );
                cache.defaultScreenWidthOffset = ( 1.0f - cache.oneScreenWidth ) / 2.0f;
                cache.defaultScreenHeightOffset = ( 1.0f - cache.oneScreenHeight ) / 2.0f;
            }

            return cache;
        }
        /// <summary>
        /// currentCamera may be null on the first activation. Passing true to ToggleObjects
        /// reverses the outgoing camera's enable and disable lists, and false applies the incoming
        /// camera's lists. A camera with no CameraSettings always takes the camera-based path.
        /// </summary>
        static public void SetupNewCamera( Camera sceneCamera, Camera newCamera, Camera currentCamera, List< SetupEnvironmentMaterial > setupMaterials )
        {
            if ( ( currentCamera != null ) && newCamera != currentCamera ) {
                CameraSettings currentSettings = currentCamera.GetComponent<CameraSettings>();
                if ( currentSettings != null ) {
                    currentSettings.ToggleObjects( true );
                }
            }

            var cache = CreateCameraDataCache( sceneCamera, newCamera );

            if ( cache.settings == null || cache.settings.UseBackdrop ) {
                SetBackgroundTextures( cache.backdrop, cache.shadowBackdrop, setupMaterials );

                if ( cache.settings && !cache.settings.ApplyCameraBasedZoom ) {
                    CalcStretchOffsetFromManualSettings( ref cache );
                } else {
                    CalcStretchOffsetFromCameraPos( ref cache );
                }

                SetBackgroundTextureStretchOffset( cache.imageStretch, cache.imageOffset );
            } else {
                EnableBackdrops( setupMaterials, false );
            }
            if ( cache.settings ) {
                cache.settings.ToggleObjects( false );
            }
        }

        /// <summary>
        /// Clamping with a lower bound of 1 forces whichever of the ratio or its inverse is below 1
        /// up to exactly 1. For a 16:9 image the ratio is 1.778 / 1.333 = 1.333 and the inverse
        /// becomes 1, so stretch is (zoom / 1.333, zoom · oneScreenHeight). The Y offset then gains
        /// defaultScreenHeightOffset · zoom.
        /// </summary>
        static private void CalcStretchOffsetFromManualSettings( ref CameraDataCache cache )
        {
            if ( cache.settings ) {
                // We have to apply the same ratio offset as is in the camera based code but using the manual settings
                var imgAspectRatio = cache.settings.BackgroundImageAspectRatio / DefaultBackdropAspectRatio;
                var imgInverseRatio = 1.0f / imgAspectRatio;

                imgAspectRatio = Mathf.Clamp( imgAspectRatio, 1f, imgAspectRatio );
                imgInverseRatio = Mathf.Clamp( imgInverseRatio, 1f, imgInverseRatio );

                cache.imageStretch.x = ( cache.settings.ManualZoomFactor / imgAspectRatio );
                cache.imageStretch.y = ( cache.settings.ManualZoomFactor / imgInverseRatio ) * cache.oneScreenHeight;
                cache.imageOffset = cache.settings.ManualZoomXYOffset;

                // Calc Y value based on hardcoded default. We cannot use followCam.RefDiffBetweenVPAndCp.yMax value as it is specific to the scenes camera setup
                var imgheightFromOriginal = 1.0f / imgInverseRatio;
                var newHeightOffsetForImage = cache.defaultScreenHeightOffset * imgheightFromOriginal;
                newHeightOffsetForImage *= cache.settings.ManualZoomFactor;
                cache.imageOffset.y += newHeightOffsetForImage;
            }
        }

        /// <summary>
        /// Starts 1000 units along the ray and casts back toward the camera. This finds a surface
        /// the forward cast missed, for example one beyond the length limit or one the camera is
        /// inside. If this also misses, the hit point stays at the world origin.
        /// </summary>
        public static void ReverseCast( Ray ray, int layerMask, out RaycastHit hit )
        {
            ray.origin = ray.GetPoint( 1000.0f );
            ray.direction = -ray.direction;
            Physics.Raycast( ray, out hit, Mathf.Infinity, layerMask );
        }

        /// <summary>
        /// Casts through the four viewport corners onto the conversation layers and projects the
        /// hits into the scene camera's viewport. The span of those points, scaled to one screen,
        /// becomes the stretch. Rays at viewport x = 0 give the left edge, x = 1 the right edge, y
        /// = 1 the top and y = 0 the bottom.
        /// </summary>
        static private void CalcStretchOffsetFromCameraPos( ref CameraDataCache cache )
        {
            if ( cache.followCam == null ) {
                return;
            }

            Ray topLeft = cache.cam.ViewportPointToRay( new Vector3( 0.0f, 0.0f, 0.0f ) );
            Ray topRight = cache.cam.ViewportPointToRay( new Vector3( 0.0f, 1.0f, 0.0f ) );
            Ray botLeft = cache.cam.ViewportPointToRay( new Vector3( 1.0f, 0.0f, 0.0f ) );
            Ray botRight = cache.cam.ViewportPointToRay( new Vector3( 1.0f, 1.0f, 0.0f ) );
            RaycastHit topLeftHit, topRightHit, botLeftHit, botRightHit;
            int layerMask = LayerMask.GetMask( cache.followCam.ConversationCameraRaycastLayers );
            Physics.Raycast( topLeft, out topLeftHit, cache.followCam.ConversationCameraRaycastLength, layerMask );
            Physics.Raycast( topRight, out topRightHit, cache.followCam.ConversationCameraRaycastLength, layerMask );
            Physics.Raycast( botLeft, out botLeftHit, cache.followCam.ConversationCameraRaycastLength, layerMask );
            Physics.Raycast( botRight, out botRightHit, cache.followCam.ConversationCameraRaycastLength, layerMask );

            if ( topLeftHit.collider == null ) {
                ReverseCast( topLeft, layerMask, out topLeftHit );
            }
            if ( topRightHit.collider == null ) {
                ReverseCast( topRight, layerMask, out topRightHit );
            }
            if ( botLeftHit.collider == null ) {
                ReverseCast( botLeft, layerMask, out botLeftHit );
            }
            if ( botRightHit.collider == null ) {
                ReverseCast( botRight, layerMask, out botRightHit );
            }

            Vector3 tlPoint2 = cache.sceneCam.WorldToViewportPoint( topLeftHit.point );
            Vector3 trPoint2 = cache.sceneCam.WorldToViewportPoint( topRightHit.point );
            Vector3 blPoint2 = cache.sceneCam.WorldToViewportPoint( botLeftHit.point );
            Vector3 brPoint2 = cache.sceneCam.WorldToViewportPoint( botRightHit.point );

            var xAvLeft = ( trPoint2.x + tlPoint2.x ) / 2.0f;
            var xAvRight = ( brPoint2.x + blPoint2.x ) / 2.0f;
            var yAvTop = ( trPoint2.y + brPoint2.y ) / 2.0f;
            var yAvBottom = ( tlPoint2.y + blPoint2.y ) / 2.0f;

            cache.imageStretch = new Vector2( ( xAvRight - xAvLeft ) * cache.oneScreenWidth,
            ( yAvTop - yAvBottom ) * cache.oneScreenHeight );


            // Offset needs to take into account horizontal offset
            var cameraOffsetHorizontalFraction = cache.followCam.CameraPanLimit > 0f ? cache.followCam.CurrentOffsetVanishingPointValue * cache.defaultScreenWidthOffset / cache.followCam.CameraPanLimit : 0f;
            cache.imageOffset = new Vector2( xAvLeft * cache.oneScreenWidth + cache.defaultScreenWidthOffset - cameraOffsetHorizontalFraction,
                            yAvBottom * cache.oneScreenHeight + cache.defaultScreenHeightOffset );

            // Shifts the region back inside the texture: with stretch 0.6 and offset 0.5, the
            // offset becomes 0.4. The floor at 0 then applies when the stretch exceeds 1.
            if ( cache.imageStretch.x + cache.imageOffset.x > 1.0f ) {
                cache.imageOffset.x = 1.0f - cache.imageStretch.x;
            }
            if ( cache.imageOffset.x < 0.0f ) {
                cache.imageOffset.x = 0.0f;
            }
        }

    }
}
