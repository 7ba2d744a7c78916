/*
 * Static helpers for Unity scenes: recursive walks over the Transform hierarchy that find,
 * collect, toggle, colour, flip or relayer components, plus conversions between screen, viewport,
 * GUI and world space, projectile trajectory math for aiming and hit checks, quad mesh builders,
 * and binary stream read/write for vector and colour types. The class holds no state, but many
 * methods default to Camera.mainCamera and several share helpers: GetScripts and FindGameObject
 * feed the search methods, ClampCameraViewRect runs before every screen-to-ray conversion, and
 * GetTrajectoryPosition is reused by the Y and X trajectory solvers. Stream writers and readers
 * must be called in matching order, because values carry no tags.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public class CUnityUtils
{

    ///////////////////////////////////////////////////////////////////////////////////////////////

    //REMOVE SCRIPTS

    public static List<GameObject> RemoveScripts<N>(GameObject _parent) where N : Component
    {
        // Each found component adds its own GameObject, so an object holding two N components
        // appears twice in the result. The parent and all of its descendants are searched.
        List<GameObject> objects = new List<GameObject>();

        if (_parent != null)
        {
            Component[] scripts = _parent.GetComponentsInChildren<N>();

            for (int i = 0; i < scripts.Length; ++i)
            {
                objects.Add(scripts[i].gameObject);
                // Unity defers GameObject.Destroy until the end of the frame, so the components
                // can still be reached for the rest of this frame. Only the components are
                // destroyed; the returned GameObjects stay.
                GameObject.Destroy(scripts[i]);
            }
        }

        return objects;
    }

    ///////////////////////////////////////////////////////////////////////////////////////////////

    public static M[] GetScripts<M>(GameObject _parent) where M : Component
    {
        // A null parent returns null, not an empty array, which is why DeactivateScripts and the
        // sprite helpers check for null. Otherwise the array covers the parent itself as well as
        // its descendants.
        M[] scripts = null;

        if (_parent != null)
        {
            scripts = _parent.GetComponentsInChildren<M>();
        }
        return scripts;
    }

    ///////////////////////////////////////////////////////////////////////////////////////////////


    public static List<U__> GetScripts<U__>(Transform _parent, string _ignoreObjectName) where U__ : Component, new()
    {
        // Wraps the single name in a list so the shared recursive overload can skip children with
        // that name. Each call builds a fresh result list.
        List<string> ignoreObjectNames = new List<string>();
        ignoreObjectNames.Add(_ignoreObjectName);

        return GetScripts<U__>(_parent, ignoreObjectNames, new List<U__>());
    }

    ///////////////////////////////////////////////////////////////////////////////////////////////

    /// Traverses a N-Tree with a predefined child layout and returns every element of a specified type in a list.
    public static List<U_> GetScripts<U_>(Transform _parent, List<string> _ignoreObjectName) where U_ : Component, new()
    {
        // Starts the recursion with an empty result list that the recursion fills and returns.
        return GetScripts(_parent, _ignoreObjectName, new List<U_>());
    }

    public static List<U> GetScripts<U>(Transform _parent, List<string> _ignoreObjectName, List<U> _List) where U : Component, new()
    {
        // Adds the current transform's component first and then recurses into each child, so
        // results come in depth-first pre-order. The current transform is never tested against the
        // ignore list; only children are, and a skipped child drops its whole subtree. Example:
        // root A has children B (ignored) and C, and B has child D; only components on A and C are
        // collected. Results pile up in the caller's _List, which is also returned.
        U obj = _parent.GetComponent<U>();

        if (obj != null)
        {
            _List.Add(obj);
        }

        // do in child aswell
        for (int i = 0; i < _parent.transform.childCount; i++)
        {
            // A null ignore list means no child is skipped.
            if (_ignoreObjectName == null || !_ignoreObjectName.Contains(_parent.transform.GetChild(i).name))
            {
                GetScripts(_parent.transform.GetChild(i), _ignoreObjectName, _List);
            }
        }

        return _List;
    }

    ///////////////////////////////////////////////////////////////////////////////////////////////

    public static void DeactivateScripts<V>(GameObject _object) where V : MonoBehaviour
    {
        // Disables every V on the object and its descendants through GetScripts; the components
        // stay attached. A null object yields a null array, and then nothing happens.
        MonoBehaviour[] scripts;

        scripts = GetScripts<V>(_object);
        if (scripts != null)
        {
            foreach (MonoBehaviour script in scripts)
            {
                script.enabled = false;
            }
        }
    }

    ///////////////////////////////////////////////////////////////////////////////////////////////

    /// Ueberprueft ein Objekt, ob es der gleichen Klasse angehoert.
    public static bool ContainsArrayElement<X>(ref X[] _array, X _Object) where X : MonoBehaviour
    {
        // Linear search that uses Unity's == operator for the element type and stops at the first
        // match. A null array gives false.
        if (_array == null)
        {
            return false;
        }

        for (int i = 0; i < _array.Length; ++i)
        {
            if (_array[i] == _Object)
            {
                return true;
            }
        }
        return false;
    }

    ///////////////////////////////////////////////////////////////////////////////////////////////

    public static GameObject[] GetResourcesGameObjects<A>(string _Path) where A : MonoBehaviour
    {
        // Works in two passes. The first loads every GameObject under _Path in the Resources
        // folders, nulls out the entries that have no A component and counts the rest. The second
        // copies the remaining entries, in load order, into an array of exactly that size.
        // Example: 5 prefabs load and 2 lack A, so newSize is 3 and the result holds the other 3.
        UnityEngine.Object[] gameobjects = Resources.LoadAll(_Path, typeof(GameObject));
        int newSize = gameobjects.Length;

        for (int i = 0; i < gameobjects.Length; ++i)
        {
            // The cast holds because LoadAll was given typeof(GameObject), so every loaded element
            // is a GameObject.
            A comp = ((GameObject)gameobjects[i]).GetComponent<A>();
            MonoBehaviour behaviour = comp as MonoBehaviour;
            if (null == behaviour)
            {
                gameobjects[i] = null;
                newSize--;
            }
        }
        GameObject[] retGameObjects = new GameObject[newSize];

        int j = 0;
        for (int i = 0; i < gameobjects.Length; ++i)
        {
            if (gameobjects[i] != null)
            {
                retGameObjects[j] = (GameObject)gameobjects[i];
                j++;
            }
        }

        CDralaviaDebug.Log("GetResourcesGameObjects: " + retGameObjects.Length);
        return retGameObjects;
    }

    ///////////////////////////////////////////////////////////////////////////////////////////////

    //HELPER FUNCTIONS

    /// Liefert den Namen des Unity-Projektes, in der dieser Code laeuft.
    public static string GetUnityProjectName()
    {
        // Application.dataPath ends in the Assets folder, so the second-last '/'-separated part is
        // the folder that holds it. Example: "x/Games/Demo/Assets" gives "Demo". A path with fewer
        // than two parts gives an empty string.
        string projName = string.Empty;
        string dataP = Application.dataPath;
        string[] paths = dataP.Split('/');

        if (paths != null)
        {
            if (paths.Length >= 2)
            {
                projName = paths[paths.Length - 2];
            }

        }
        return projName;
    }

    ///////////////////////////////////////////////////////////////////////////////////////////////

    //define the camera parameters. add the camera to the specified gameobject

    public static Camera CreateOrthoMainCamera(string _name, float _orthoSize, float _depth)
    {
        // If a camera is already tagged as main, it is returned as it is, and the given name, size
        // and depth are not applied.
        if (null != Camera.mainCamera)
            return Camera.mainCamera;

        //create mainCamera and set all properties
        GameObject gobjCameraMain = new GameObject(_name);
        Camera mainCameraComponent = gobjCameraMain.AddComponent<Camera>();
        // The camera sits 500 units back on -z and looks toward +z, so content near z 0 is in
        // front of it.
        gobjCameraMain.transform.position = new Vector3(0, 0, -500);
        mainCameraComponent.orthographic = true;
        mainCameraComponent.orthographicSize = _orthoSize;
        // The tag makes Camera.mainCamera return this camera on later calls, including the early
        // return above.
        mainCameraComponent.tag = "MainCamera";
        mainCameraComponent.depth = _depth;
        // Clearing only depth keeps what lower-depth cameras already drew, so this camera renders
        // on top of them.
        mainCameraComponent.clearFlags = CameraClearFlags.Depth;

        return mainCameraComponent;
    }

    ///////////////////////////////////////////////////////////////////////////////////////////////
    public static bool CheckGameobjectTouch(GameObject _object)
    {
        // Returns true only for a touch that starts this frame as a single tap and whose screen
        // position hits _object or one of its children through HitTest with the main camera. A
        // touch held from an earlier frame or a second tap does not count.
        int touchCount = Input.touchCount;

        for (int i = 0; i < touchCount; i++)
        {
            Touch touch = Input.GetTouch(i);


            if (HitTest(_object.transform, touch.position))
            {
                // Click
                if (touch.phase == TouchPhase.Began && touch.tapCount == 1)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Uses no ignore name and falls through to the main camera.
    /// </summary>
    public static bool HitTest(Transform _object, Vector3 _position)
    {
        return HitTest(_object, _position, string.Empty);
    }

    /// <summary>
    /// Uses no ignore name with an explicit camera.
    /// </summary>
    public static bool HitTest(Transform _object, Vector3 _position, Camera _camera)
    {
        return HitTest(_object, _position, string.Empty, _camera);
    }

    /// <summary>
    /// Uses the main camera, which may be null; the final overload logs an error and returns false
    /// in that case.
    /// </summary>
    public static bool HitTest(Transform _object, Vector3 _position, string _ignoreObjectName)
    {
        return HitTest(_object, _position, _ignoreObjectName, Camera.mainCamera);
    }

    /// <summary>
    /// mit raycast gegen collider
    /// </summary>
    public static bool HitTest(Transform _object, Vector3 _position, string _ignoreObjectName, Camera _camera)
    {
        // Runs in two stages. First a physics raycast goes from the camera through the clamped
        // screen point; if the nearest collider hit is _object or one of its descendants, it
        // counts as a hit. The object's own colliders are tested one by one only when the physics
        // ray hits nothing at all. If the ray hits some other object first, the result is false.
        if (_camera == null)
        {
            CDralaviaDebug.LogError("HitTest: Camera null");
            return false;
        }

        //Kollisionsabfrage von collidern funzt nicht ... mit raycasts :)
        RaycastHit hit = new RaycastHit();
        bool check = Raycast(_position, out hit, _camera);

        if (check)
        {
            // ContainsChild looks only below _object, so the direct comparison covers _object
            // itself.
            if (hit.transform == _object || ContainsChild(_object, hit.transform, _ignoreObjectName))
            {
                return true;
            }
        }
        else
        {
            // The fallback rebuilds the same screen ray from the clamped position; its origin z is
            // then moved to -200 so it starts in front of content near z 0.
            Ray ray = _camera.ScreenPointToRay(ClampCameraViewRect(_camera, _position));

            //let the ray point from front to back
            ray.origin = new Vector3(ray.origin.x, ray.origin.y, -200);

            // Colliders are gathered from _object and its descendants, skipping children named
            // _ignoreObjectName. Collider.Raycast tests only that one collider, so other scene
            // geometry cannot block it, and the ray length is unlimited.
            List<Collider> collider = GetScripts<Collider>(_object.transform, _ignoreObjectName);

            if (collider != null && collider.Count > 0)
            {
                foreach (Collider col in collider)
                {
                    if (col != null)
                    {
                        RaycastHit refHit;

                        if (col.Raycast(ray, out refHit, float.MaxValue))
                        {
                            return true;
                        }
                    }
                }
            }
        }

        return false;
    }


    /// <summary>
    /// With no camera it returns false and a default hit. Otherwise it casts into the whole physics
    /// scene with no distance limit, through the screen point clamped to the camera's pixel
    /// rectangle.
    /// </summary>
    private static bool Raycast(Vector3 _position, out RaycastHit _hit, Camera _camera)
    {
        if (_camera == null)
        {
            _hit = new RaycastHit();
            return false;
        }

        Ray ray = _camera.ScreenPointToRay(ClampCameraViewRect(_camera, _position));
        bool result = Physics.Raycast(ray, out _hit);
        return result;
    }

    // Long method to clearly explain the checks 
    public static bool ContainsChild(Transform _parent, Transform _child, string _ignoreObjectName)
    {
        // Depth-first search below _parent for _child; _parent itself never matches, and null
        // arguments give false. A child named _ignoreObjectName is skipped together with its whole
        // subtree. If that name is empty or null, nothing is skipped.
        if (_parent != null && _child != null)
        {
            for (int i = 0; i < _parent.childCount; ++i)
            {
                Transform child = _parent.GetChild(i);
                if (_ignoreObjectName == string.Empty || (_ignoreObjectName == null || child.name != _ignoreObjectName))
                {
                    if (child == _child)
                    {
                        return true;
                    }
                    if (ContainsChild(child, _child, _ignoreObjectName))
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    ///////////////////////////////////////////////////////////////////////////////////////////////
    public static bool SetAllColliderTriggerFlag(GameObject _object, bool _isTrigger)
    {
        // Applies to the object and all its descendants. It returns true whenever the array
        // exists, including when it is empty, so the return value does not tell whether any
        // collider changed.
        Collider[] colliders = _object.GetComponentsInChildren<Collider>();
        if (colliders != null)
        {
            foreach (Collider col in colliders)
            {
                col.isTrigger = _isTrigger;
            }
            return true;
        }
        return false;
    }

    ///////////////////////////////////////////////////////////////////////////////////////////////

    public static void SetVertexColor(GameObject _obj, Color _color)
    {
        // Recurses over the whole subtree and sets the material's main colour; mesh vertex colours
        // are not touched. Renderer.material gives each renderer its own material instance on
        // first access, so the change does not reach other objects that share the material.
        if (_obj != null)
        {
            Renderer rend = _obj.GetComponent<Renderer>();
            if (rend != null)
            {
                rend.material.color = _color;
            }

            if (_obj.transform.childCount > 0)
            {
                for (int i = 0; i < _obj.transform.childCount; ++i)
                {
                    SetVertexColor(_obj.transform.GetChild(i).gameObject, _color);
                }
            }
        }
    }

    ///////////////////////////////////////////////////////////////////////////////////////////////

    private static tk2dSprite[] GetSprites(GameObject _object)
    {
        // Thin wrapper over GetScripts; a null object gives null.
        tk2dSprite[] tk2dSprites = GetScripts<tk2dSprite>(_object);
        return tk2dSprites;
    }


    /// <summary>
    /// Lets you set color of all gameObject tk2dSprite components
    /// </summary>
    public static void SetGameObjectSpritesColor(GameObject _object, Color _color)
    {
        // Collects the tk2dSprite components on the object and its descendants and passes them to
        // SetSpritesVertexColor, which accepts the null array that a null object produces.
        tk2dSprite[] sprites = GetScripts<tk2dSprite>(_object);
        SetSpritesVertexColor(sprites, _color);
    }

    /// <summary>
    /// Lets you set color of _sprites
    /// </summary>
    public static void SetSpritesVertexColor(tk2dSprite[] _sprites, Color _color)
    {
        // A null array is ignored. Null entries are skipped one by one in SetSpriteVertexColor.
        if (_sprites != null)
        {
            foreach (tk2dSprite sprite in _sprites)
            {
                SetSpriteVertexColor(sprite, _color);
            }
        }
    }

    /// <summary>
    /// Sets a spirte color if the sprite is not null.
    /// </summary>
    public static void SetSpriteVertexColor(tk2dSprite _sprite, Color _color)
    {
        if (_sprite != null)
        {
            _sprite.color = _color;
        }
    }

    /// <summary>
    /// Sets the sprite visible flag of all gameObject tk2dSprite components
    /// </summary>
    public static void SetGameObjectSpritesVisible(GameObject _object, bool _active)
    {
        // Only the renderers are switched. The objects and the sprite components stay active, so
        // their scripts keep running while hidden. Trail renderers in the subtree are switched the
        // same way.
        tk2dSprite[] sprites = GetScripts<tk2dSprite>(_object);
        if (sprites != null)
        {
            foreach (tk2dSprite sprite in sprites)
            {
                sprite.renderer.enabled = _active;
            }
        }

        TrailRenderer[] trails = GetScripts<TrailRenderer>(_object);
        if (trails != null)
        {
            foreach (TrailRenderer trail in trails)
            {
                trail.renderer.enabled = _active;
            }
        }
    }

    ///////////////////////////////////////////////////////////////////////////////////////////////

    public static void MakePixelPerfect(GameObject _gameobject)
    {
        // Calls tk2dSprite.MakePixelPerfect on every sprite in the subtree. The object must not be
        // null, because its components are fetched directly.
        tk2dSprite[] sprites = _gameobject.GetComponentsInChildren<tk2dSprite>();
        foreach (tk2dSprite sprite in sprites)
        {
            sprite.MakePixelPerfect();
        }
    }

    ///////////////////////////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// Calculates the centered position of all underlying sprites, aligning their anchor point in the y-axis, and just using the same offset on x.
    /// </summary>
    public static void SetSpriteGameObjectCenterPosition(GameObject _gameobject)
    {
        List<Vector3> positions = new List<Vector3>();
        tk2dSprite[] sprites = _gameobject.GetComponentsInChildren<tk2dSprite>();
        foreach (tk2dSprite sprite in sprites)
        {
            if (sprite != null)
            {
                // A sprite with a non-zero AnchorOffset adds that offset. A sprite with a zero
                // offset adds its BoxCollider centre instead, or adds nothing when it has no
                // BoxCollider.
                if (sprite.AnchorOffset.x != 0 || sprite.AnchorOffset.y != 0)
                {
                    positions.Add(sprite.AnchorOffset);
                }
                else
                {
                    BoxCollider c = sprite.gameObject.GetComponent<BoxCollider>();
                    if (c != null)
                    {
                        positions.Add(c.center);
                    }
                }
            }

        }

        // Example: contributions with x values 2, 4 and 9 sum to 15 and average to 5, so
        // localPosition.x drops by 5.
        Vector3 center = new Vector3();
        foreach (Vector3 pos in positions)
        {
            center += pos;
        }

        // Only x is centred. y and z are reset, so the object moves horizontally only. With no
        // positions the object stays where it is.
        center.x = positions.Count > 0 ? center.x / positions.Count : 0.0f;
        center.y = 0;
        center.z = 0;
        _gameobject.transform.localPosition -= center;
    }

    ///////////////////////////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// change the sprite of the tk2sprite with the new spritename
    /// </summary>
    public static bool ChangeSpriteSameCollection(tk2dSprite _Sprite, string _NewTexturename)
    {
        // Searches the definitions by exact name and does not stop at the first match, so with
        // duplicate names the last index wins. Only the sprite's current collection is searched.
        // If no name matches, spriteId is left unchanged and false is returned.
        tk2dSpriteCollectionData spiCollection = _Sprite.collection;
        int spiID = -1;

        for (int i = 0; i < spiCollection.spriteDefinitions.Length; i++)
        {
            if (spiCollection.spriteDefinitions[i].name == _NewTexturename)
            {
                spiID = i;
            }
        }

        if (spiID >= 0)
        {
            _Sprite.spriteId = spiID;
            return true;
        }

        return false;
    }

    /// <summary>
    /// change the sprite of the tk2sprite with the new spritename (includes sliced Sprites)
    /// </summary>
    public static bool ChangeSpriteSameCollection(tk2dSlicedSprite _Sprite, string _NewTexturename)
    {
        // Runs the same search as the tk2dSprite overload, this time for sliced sprites.
        tk2dSpriteCollectionData spiCollection = _Sprite.collection;
        int spiID = -1;

        for (int i = 0; i < spiCollection.spriteDefinitions.Length; i++)
        {
            if (spiCollection.spriteDefinitions[i].name == _NewTexturename)
            {
                spiID = i;
            }
        }

        if (spiID >= 0)
        {
            _Sprite.spriteId = spiID;
            return true;
        }

        return false;
    }


    /// <summary>
    /// Creates a game object holding a quad (plane) in the xz or xy plane.
    /// </summary>
    public static GameObject CreatePlane(Vector2 _size, Vector3 _position, string name, Orientation _orientation)
    {
        // Always builds one segment each way: four vertices and two triangles in one new mesh with
        // a MeshFilter and a MeshRenderer, placed at _position in world space.
        int i = 0;
        Mesh mesh;

        GameObject gameObject = new GameObject(name);
        gameObject.transform.position = _position;
        int widthSegments = 1;
        int heightSegments = 1;
        Vector3[] vertices;
        Vector2[] uv;
        int[] triangles;
        // Because anchorOffset is minus half the size, the half-size terms below cancel and the
        // vertices run from 0 to _size on each axis. The quad's corner, not its centre, sits at
        // the object's origin. Example: size (4,2) in Vertical gives corners (0,0,0), (4,0,0),
        // (0,2,0) and (4,2,0).
        Vector2 anchorOffset = new Vector2(-_size.x / 2.0f, -_size.y / 2.0f);

        MeshFilter meshFilter = (MeshFilter)gameObject.AddComponent(typeof(MeshFilter));
        gameObject.AddComponent(typeof(MeshRenderer));

        mesh = null;

        if (mesh == null)
        {
            mesh = new Mesh();
            mesh.name = gameObject.name;

            int hCount2 = widthSegments + 1;
            int vCount2 = heightSegments + 1;
            int numTriangles = widthSegments * heightSegments * 6;
            int numVertices = hCount2 * vCount2;

            vertices = new Vector3[numVertices];
            uv = new Vector2[numVertices];
            triangles = new int[numTriangles];

            i = 0;

            float uvFactorX = 1.0f;
            float uvFactorY = 1.0f;

            float startX = _size.x;
            float startY = _size.y;

            //compute vertex positions and uv for a patch
            for (float vv = 0.0f; vv < vCount2; vv++)
            {
                for (float uu = 0.0f; uu < hCount2; uu++)
                {
                    // Horizontal lays the quad in the xz plane at y 0. Any other orientation uses
                    // the xy plane at z 0.
                    if (_orientation == CUnityUtils.Orientation.Horizontal)
                        vertices[i] = new Vector3((uu * startX) - _size.x / 2 - anchorOffset.x, 0, (vv * startY) - _size.y / 2 - anchorOffset.y);
                    else
                        vertices[i] = new Vector3((uu * startX) - _size.x / 2 - anchorOffset.x, (vv * startY) - _size.y / 2 - anchorOffset.y, 0);

                    // The UVs cover the texture once, 0 to 1 in each direction. The post-increment
                    // moves the shared vertex index to the next slot.
                    uv[i++] = new Vector2(uu * uvFactorX, vv * uvFactorY);
                }
            }

            i = 0;
            for (int y = 0; y < heightSegments; y++)
            {
                for (int x = 0; x < widthSegments; x++)
                {
                    // Vertices are stored row by row, so a vertex index is row * hCount2 + column.
                    // With one segment, the two triangles are (0,2,1) and (2,3,1).
                    triangles[i] = (y * hCount2) + x;
                    triangles[i + 1] = ((y + 1) * hCount2) + x;
                    triangles[i + 2] = (y * hCount2) + x + 1;

                    triangles[i + 3] = ((y + 1) * hCount2) + x;
                    triangles[i + 4] = ((y + 1) * hCount2) + x + 1;
                    triangles[i + 5] = (y * hCount2) + x + 1;

                    i += 6;
                }
            }

            mesh.vertices = vertices;
            mesh.uv = uv;
            mesh.triangles = triangles;
            mesh.RecalculateNormals();
        }

        // Bounds are recalculated so that culling uses the new vertex extents.
        meshFilter.sharedMesh = mesh;
        mesh.RecalculateBounds();

        return gameObject;
    }

    ///////////////////////////////////////////////////////////////////////////////////////////////

    public static void SetGameObjectActive(GameObject _obj, bool _active, bool _Recursively)
    {
        // Both branches reach every descendant. The recursive flag uses SetActiveRecursively; the
        // other path calls the two-argument overload, which walks the children itself.
        if (_obj != null)
        {
            if (_Recursively == true)
            {
                _obj.SetActiveRecursively(_active);
            }
            else
            {
                SetGameObjectActive(_obj, _active);
            }
        }
    }

    ///////////////////////////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// Sets a new visible status for all renderers within given objekt.
    /// </summary>
    public static void SetGameObjectActive(GameObject _obj, bool _active)
    {
        // Sets the legacy active flag on the object and then recurses into each child at every
        // level. It switches the objects themselves, not their renderers.
        if (_obj != null)
        {
            _obj.active = _active;
            if (_obj.transform.childCount > 0)
            {
                for (int i = 0; i < _obj.transform.childCount; ++i)
                {
                    SetGameObjectActive(_obj.transform.GetChild(i).gameObject, _active);
                }
            }
        }
    }

    ///////////////////////////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// Sets a new invisible status for all renderers within given objekt.
    /// </summary>
    public static void SetGameObjectHide(GameObject _obj)
    {
        if (_obj != null)
        {
            // Deactivates the object and its whole subtree in one call.
            _obj.SetActiveRecursively(false);
        }
    }


    /// <summary>
    /// Keeps the objects active and only hides their output. On the object and every descendant it
    /// switches the renderer, particle emission and any TrailRenderer. Turning emission off stops
    /// new particles, but particles already emitted live out their lifetime.
    /// </summary>
    public static void SetGameObjectVisible(GameObject _obj, bool _state)
    {
        if (_obj != null)
        {
            if (_obj.renderer != null)
            {
                _obj.renderer.enabled = _state;
            }

            ParticleSystem particle = _obj.GetComponent<ParticleSystem>();
            if (particle != null)
            {
                particle.enableEmission = _state;
            }

            TrailRenderer trail = _obj.GetComponent<TrailRenderer>();
            if (trail != null)
            {
                trail.enabled = _state;
            }

            if (_obj.transform.childCount > 0)
            {
                for (int i = 0; i < _obj.transform.childCount; ++i)
                {
                    SetGameObjectVisible(_obj.transform.GetChild(i).gameObject, _state);
                }
            }
        }
    }

    ///////////////////////////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// Use this for Icons
    /// </summary>
    public static void SetGameObjectVisibleRenderer(GameObject _obj, bool _state)
    {
        // An inactive object returns at once, so neither it nor any of its descendants changes,
        // even active ones. Only Renderer components are switched; particles and trails are left
        // alone.
        if (_obj != null)
        {
            if (_obj.active == false)
                return;

            Renderer render = _obj.GetComponent<Renderer>();
            if (render != null)
            {
                render.enabled = _state;
            }

            if (_obj.transform.childCount > 0)
            {
                for (int i = 0; i < _obj.transform.childCount; ++i)
                {
                    SetGameObjectVisibleRenderer(_obj.transform.GetChild(i).gameObject, _state);
                }
            }
        }
    }

    ///////////////////////////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// Liefert ueberall im Baum das erste Kind des Parents das diesem Tag besitzt.
    /// </summary>
    public static GameObject GetChildGameObjectWithTag(GameObject _gameobject, string _tag)
    {
        // Depth-first: each child is tested and then its subtree searched before the next sibling
        // is tried. _gameobject itself is never tested, and null comes back when no descendant has
        // the tag.
        if (_gameobject.transform.childCount > 0)
        {
            for (int i = 0; i < _gameobject.transform.childCount; ++i)
            {
                GameObject child = _gameobject.transform.GetChild(i).gameObject;

                if (child.tag == _tag)
                {
                    return child;
                }
                else
                {
                    GameObject found = GetChildGameObjectWithTag(child, _tag);
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
        }
        return null;
    }

    ///////////////////////////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// Liefert alle im Baum vorhandenen Kinder des Parents welches das angegebene Tag besitzen.
    /// </summary>
    public static void GetGameObjectsWithTag(GameObject _obj, string _tag, ref List<GameObject> _listGameobjects)
    {
        // Unlike GetChildGameObjectWithTag, this includes the starting object when it has the tag.
        // Matches are appended in pre-order to the caller's list, which must exist and is not
        // cleared first.
        if (_obj != null)
        {
            if (_obj.tag == _tag)
            {
                _listGameobjects.Add(_obj);
            }
            for (int i = 0; i < _obj.transform.childCount; ++i)
            {
                GetGameObjectsWithTag(_obj.transform.GetChild(i).gameObject, _tag, ref _listGameobjects);
            }
        }
    }

    ///////////////////////////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// Fuegt ein Element dem Baum hinzu.
    /// </summary>
    public static void AddChild(Transform _parent, Transform _child)
    {
        // Setting Transform.parent keeps the world transform, so the local position has to be set
        // afterwards to snap the child to the parent's origin. Rotation and scale are not reset.
        _child.parent = _parent;
        _child.localPosition = Vector3.zero;
    }

    ///////////////////////////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// Fuegt ein Element dem Baum hinzu und setzt es an _localPosition.
    /// </summary>
    public static void AddChild(Transform _parent, Transform _child, Vector3 _localPosition)
    {
        // Reparents first and then places the child at _localPosition in the parent's space; the
        // reverse order would leave the child at the old world spot.
        _child.parent = _parent;
        _child.localPosition = _localPosition;
    }

    ///////////////////////////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// Sucht von unten nach oben im Baum das Elternobjekt und liefert die erste vorhandene Klasse in diesem zurueck.
    /// </summary>
    public static T FindScriptInParent<T>(GameObject _go) where T : MonoBehaviour
    {
        // Checks _go itself first and then each ancestor up to the root. The nearest object with a
        // T wins, and null comes back if none has one.
        Transform t = _go.transform;

        while (t != null)
        {
            T tComponent = t.GetComponent<T>();

            if (tComponent != null)
                return tComponent;

            t = t.parent;
        }

        return null; // not found!
    }

    ///////////////////////////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// Sucht im Baum ein Object anhand vom Namen und liefert die Klasse zurueck.
    /// </summary>
    public static T FindScript<T>(GameObject _Parent, string _ObjectName) where T : class
    {
        GameObject m_gameObject = null;
        T m_script;

        // Only the first object with that exact name in depth-first pre-order is used, and only
        // that object is asked for T. If that first match lacks T, the result is null even when a
        // later object with the same name has one. The `as T` cast also yields null when the
        // component is not a T.
        m_gameObject = FindGameObject(_Parent, _ObjectName);
        if (m_gameObject != null)
        {
            m_script = m_gameObject.GetComponent(typeof(T)) as T;
            return m_script;
        }

        return null;
    }

    ///////////////////////////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// Sucht im Baum ein Object anhand vom Namen und liefert die Klasse zurueck.
    /// </summary>
    public static T FindScript<T>(GameObject _Parent, string _ObjectName, bool _bCheck) where T : class
    {
        // With _bCheck false the assertion always passes, so this behaves like the two-argument
        // overload. With true, a null result triggers CDralaviaDebug.Assert with the message. The
        // message is built on every call.
        T o_objekt = FindScript<T>(_Parent, _ObjectName);

        bool checkPassed = !_bCheck || o_objekt != null;
        string message = "GameObject '" + _ObjectName + "' with parent '"  + _Parent.name + "' is missing or is missing a component of type " + typeof(T);
        CDralaviaDebug.Assert(checkPassed, message);

        return o_objekt;
    }

    //***********************************

    /// <summary>
    /// Sucht im Baum ein Object anhand vom Namen und liefert die Klasse zurueck.
    /// </summary>
    public static List<T> FindScripts<T>(GameObject _Parent, string _ObjectName) where T : Component
    {
        // The capacity of 16 only reserves space up front; the list grows as needed.
        List<T> m_gameObjects = new List<T>(16);

        FindScripts<T>(_Parent, _ObjectName, m_gameObjects);

        return m_gameObjects;
    }

    /// <summary>
    /// Sucht im Baum ein Object anhand vom Namen und liefert die Klasse zurueck.
    /// </summary>
    public static void FindScripts<T>(GameObject _Parent, string _ObjectName, List<T> _Objects) where T : Component
    {
        // Collects T from every object in the subtree whose name equals _ObjectName, _Parent
        // included; a null name matches every object. Results are appended in pre-order to
        // _Objects, so a caller can gather from several roots into one list.
        if (_Parent != null && _Parent.transform != null)
        {
            if (_ObjectName == null || _Parent.name == _ObjectName)
            {
                T script = _Parent.GetComponent<T>();
                if (script != null)
                {
                    _Objects.Add(script);
                }
            }

            for (int i = 0; i < _Parent.transform.childCount; ++i)
            {
                Transform child = _Parent.transform.GetChild(i);
                if (child != null)
                {
                    if (child.gameObject != null)
                    {
                        FindScripts<T>(child.gameObject, _ObjectName, _Objects);
                    }
                }
            }
        }

        return;
    }

    //***********************************

    ///////////////////////////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// Sucht im Baum ein Object anhand vom Namen.
    /// </summary>
    public static GameObject FindGameObject(GameObject _Parent, string _ObjectName)
    {
        // Exact-name search that tests _Parent and then each child's whole subtree in order,
        // returning the first match. A shallow object in a later sibling therefore loses to a
        // deeper one under an earlier sibling.
        if (_Parent != null && _Parent.transform != null)
        {
            if (_Parent.name == _ObjectName)
            {
                return _Parent;
            }

            for (int i = 0; i < _Parent.transform.childCount; ++i)
            {
                Transform child = _Parent.transform.GetChild(i);
                if (child != null)
                {
                    if (child.gameObject != null)
                    {
                        GameObject go = FindGameObject(child.gameObject, _ObjectName);
                        if (go != null)
                        {
                            return go;
                        }
                    }
                }
            }
        }

        return null;
    }

    ///////////////////////////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// Sucht im Baum ein Object mit abgeschwaechtem gameobject check
    /// </summary>
    public static GameObject FindGameObjectRelaxed(GameObject _Parent, string _ObjectName)
    {
        // Uses the same search order, but matches any name that contains _ObjectName as a
        // case-sensitive substring, so "Arm" matches both "LeftArm" and "ArmGuard".
        if (_Parent != null && _Parent.transform != null)
        {
            if (_Parent.name.Contains(_ObjectName))
            {
                return _Parent;
            }

            for (int i = 0; i < _Parent.transform.childCount; ++i)
            {
                Transform child = _Parent.transform.GetChild(i);
                if (child != null)
                {
                    if (child.gameObject != null)
                    {
                        GameObject go = FindGameObjectRelaxed(child.gameObject, _ObjectName);
                        if (go != null)
                        {
                            return go;
                        }
                    }
                }
            }
        }

        return null;

    }

    ///////////////////////////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// Führt eine Skalierung in -1 Richtung auf der Y-Koordinate durch. (Spiegelung)
    /// </summary>
    public static void FlipVerticalGameObject(Transform _objectTransform)
    {
        FlipGameObject(_objectTransform, false);
    }

    ///////////////////////////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// Führt eine Skalierung in -1 Richtung auf der X-Koordinate durch. (Spiegelung)
    /// </summary>
    public static void FlipHorizontalGameObject(Transform _objectTransform)
    {
        FlipGameObject(_objectTransform, true);
    }

    ///////////////////////////////////////////////////////////////////////////////////////////////

    private static void FlipGameObject(Transform _Object, bool _flipX)
    {
        // Recurses depth-first. Each child's local position is mirrored on the chosen axis and
        // that child's subtree is flipped before the object's own sprite is handled. Plain sprites
        // flip through their tk2d scale; a tk2dAnimatedSprite instead has its transform's right
        // vector mirrored, which rotates the transform. Example with _flipX: a child at local
        // (3,1,0) moves to (-3,1,0).
        tk2dSprite sprite = _Object.GetComponent<tk2dSprite>();

        if (_Object.childCount > 0)
        {
            for (int i = 0; i < _Object.childCount; ++i)
            {
                Transform child = _Object.GetChild(i);
                if (child != null)
                {
                    // Children already on the mirror axis are left as they are. Only children
                    // off it get their y or x mirrored.
                    if ((_flipX ? child.localPosition.x : child.localPosition.y) != 0.0f)
                    {
                        Vector3 v = child.localPosition;
                        if (_flipX == true)
                        {
                            v.x *= -1;
                        }
                        else
                        {
                            v.y *= -1;
                        }
                        child.localPosition = v;
                    }
                    FlipGameObject(child, _flipX);
                }
            }
        }

        if (sprite != null)
        {
            // This is an exact type comparison, so subclasses of tk2dAnimatedSprite take the scale
            // path.
            if (sprite.GetType() != typeof(tk2dAnimatedSprite))
            {
                Vector3 v = sprite.scale;
                if (_flipX == true)
                {
                    v.x *= -1;
                }
                else
                {
                    v.y *= -1;
                }
                sprite.scale = v;
            }
            else
            {
                Vector3 _vC = _Object.right;
                if (_flipX == true)
                {
                    _vC.x *= -1;
                }
                else
                {
                    _vC.y *= -1;
                }
                _Object.right = _vC;
            }
            sprite.transform.localPosition -= sprite.AnchorOffset;
        }

    }

    public static void FlipHorizontalSpriteObject(Transform _objectTransform)
    {
        // By default only the components on the object itself are flipped.
        FlipHorizontalSpriteObject(_objectTransform, false);
    }

    public static void FlipHorizontalSpriteObject(Transform _objectTransform, bool _childs)
    {
        // First get the 2D sprite of the object
        tk2dSprite[] spriteArray = null;

        if (_childs == true)
        {
            // With _childs true, the object and all its descendants are flipped; otherwise only
            // the components on this object.
            spriteArray = _objectTransform.GetComponentsInChildren<tk2dSprite>();
        }
        else
        {
            spriteArray = _objectTransform.GetComponents<tk2dSprite>();
        }

        if (spriteArray != null)
        {
            foreach (tk2dSprite sprite in spriteArray)
            {
                // Don't flip animatedSprites, because only the bone flip handles the flipping. Otherwise the sprite would flip two times.
                if (sprite.GetType() != typeof(tk2dAnimatedSprite))
                {
                    // Now scale the object to -1 so it's fliped
                    Vector3 _theScale = sprite.scale;
                    _theScale.x *= -1;
                    sprite.scale = _theScale;
                }
                else
                {
                    // Flip the right if animated Sprite
                    Vector3 _theRight = sprite.transform.right;
                    _theRight.x *= -1;
                    sprite.transform.right = _theRight;
                }
            }
        }

        // text flippen
        tk2dTextMesh[] textMeshArray = null;

        if (_childs == true)
        {
            // tk2dTextMesh components are mirrored through their own scale, so the text reads
            // reversed. They use the same choice between the object alone and its subtree as the
            // sprites.
            textMeshArray = _objectTransform.GetComponentsInChildren<tk2dTextMesh>();
        }
        else
        {
            textMeshArray = _objectTransform.GetComponents<tk2dTextMesh>();
        }
        if (textMeshArray != null)
        {
            foreach (tk2dTextMesh textMesh in textMeshArray)
            {
                // Now scale the object to -1 so it's fliped
                Vector3 _theScale = textMesh.scale;
                _theScale.x *= -1;
                textMesh.scale = _theScale;
            }
        }
    }

    ///////////////////////////////////////////////////////////////////////////////////////////////

    public static void SetLayerRecursive(GameObject _Parent, int _Layer)
    {
        // Sets the layer on the object and then on every descendant, parent before children.
        _Parent.layer = _Layer;

        if (_Parent != null && _Parent.transform != null)
        {
            for (int i = 0; i < _Parent.transform.childCount; ++i)
            {
                Transform child = _Parent.transform.GetChild(i);
                if (child != null)
                {
                    if (child.gameObject != null)
                    {
                        SetLayerRecursive(child.gameObject, _Layer);
                    }
                }
            }
        }
    }

    ///////////////////////////////////////////////////////////////////////////////////////////////

    public static Vector2 InputPositionToCustomViewPortPosition(Vector3 _inputPosition, Camera _camera)
    {
        // Clamps to the camera's pixel rectangle, converts to viewport space (0..1) and shifts by
        // half, so the centre becomes (0,0) and the edges ±0.5. Example: on an 800×600 camera,
        // screen point (600,150) is viewport (0.75,0.25) and returns (0.25,-0.25). The Vector2
        // cast drops z.
        _inputPosition = ClampCameraViewRect(_camera, _inputPosition);

        Vector3 newPosition = _camera.ScreenToViewportPoint(_inputPosition);

        newPosition += new Vector3(-0.5f, -0.5f); // invert the offset!

        return (Vector2)newPosition;
    }

    public static Vector2 WorldspacePositionToCustomViewPortPosition(Vector3 _position, Camera _camera)
    {
        // Applies the same centring to a world point, but without clamping, so points off screen
        // give values beyond ±0.5.
        Vector3 newPosition = _camera.WorldToViewportPoint(_position);

        newPosition += new Vector3(-0.5f, -0.5f); // invert the offset!

        return (Vector2)newPosition;
    }

    public static Vector2 GetGuiPosFromWorldspace(Vector3 _position)
    {
        // Screen space counts y up from the bottom, while GUI space counts y down from the top, so
        // y is mirrored. Example: with Screen.height 600, screen y 100 becomes GUI y 500.
        Vector3 pos = Camera.mainCamera.WorldToScreenPoint(_position);

        Vector2 guiPos = new Vector2(pos.x, Screen.height - pos.y);

        return guiPos;
    }

    public static Vector2 GetGuiPosInViewportPointFromWorldspace(Vector3 _position)
    {
        // Returns raw viewport coordinates with no centring; the depth in z is dropped.
        Vector3 pos = Camera.mainCamera.WorldToViewportPoint(_position);
        Vector2 resultPos = new Vector2(pos.x, pos.y);

        return resultPos;
    }

    public static Vector2 GetWorldspacePosFromViewportPos(Vector3 _viewportPos)
    {
        // Each axis, z included, is clamped to 0..1 first, so requests outside the view land on
        // its edge. ViewportToWorldPoint reads z as the distance from the camera; only x and y are
        // returned.
        _viewportPos = ClampCameraViewPortRect(Camera.mainCamera, _viewportPos);

        Vector3 pos = Camera.mainCamera.ViewportToWorldPoint(_viewportPos);
        Vector2 camPos = new Vector2(pos.x, pos.y);

        return camPos;
    }

    public static Vector3 GetMousePosInWorldspace()
    {
        return GetMousePosInWorldspace(Camera.mainCamera);
    }

    public static Vector3 GetMousePosInWorldspace(Camera _camera)
    {
        // Without a camera it returns zero. Otherwise the mouse position is clamped to the pixel
        // rectangle and the origin of the ray through it is used; that origin lies on the near
        // plane, which for an orthographic camera is the world x and y under the cursor. z is
        // forced to 0.
        if (_camera == null)
        {
            return Vector3.zero;
        }

        Vector3 _vFirstPos = Input.mousePosition;
        Vector3 _vSecondPos = Input.mousePosition;

        // Both reads take the same Input.mousePosition. Its z is set to 0 here, and the clamp then
        // raises it to nearClipPlane.
        Vector3 mouse = new Vector3(_vFirstPos.x, _vSecondPos.y, 0);
        mouse = ClampCameraViewRect(_camera, mouse);
        Ray cameraRay = _camera.ScreenPointToRay(mouse);

        mouse = cameraRay.origin;
        mouse.z = 0;
        return mouse;
    }

    /// <summary>
    /// Calculates touch position into world space, raycasting it with the main camera.
    /// cameraRay.origin it's just half the width and height of the screen, since it is orientated surely around the camera.
    /// </summary>
    public static Vector2 GetInputPosInWorldspace(Vector2 _inputPosition)
    {
        return GetInputPosInWorldspace(_inputPosition, Camera.mainCamera);
    }

    public static Vector2 GetInputPosInWorldspace(Vector2 _inputPosition, Camera _camera)
    {
        // Performs the same conversion as the mouse variant for any screen point, such as a touch
        // position. The Vector2 return drops z.
        Vector3 mouse = ClampCameraViewRect(_camera, (Vector3)_inputPosition);
        Ray cameraRay = _camera.ScreenPointToRay(mouse);
        mouse = cameraRay.origin;
        mouse.z = 0;
        return mouse;
    }

    ///////////////////////////////////////////////////////////////////////////////////////////////
    public static Vector3 GetMouseDirectionVector(Vector3 startPos)
    {
        // Both points are flattened to z 0, so the result is a unit vector in the xy plane
        // pointing from startPos toward the cursor. It is the zero vector when the two coincide.
        startPos.z = 0f;

        Vector3 mouse = GetMousePosInWorldspace() - startPos;

        mouse.z = 0f;

        return mouse.normalized;
    }


    public static Vector3 GetDirectionFromAngle(float _angle)
    {
        return GetDirectionFromAngle(_angle, false);
    }
    ///////////////////////////////////////////////////////////////////////////////////////////////
    public static Vector3 GetDirectionFromAngle(float _angle, bool _flipped)
    {
        // Takes degrees, counted counter-clockwise from +x: 0 gives (1,0,0) and 90 gives (0,1,0).
        // With _flipped, x is negated, mirroring about the y axis, so 30° gives about
        // (-0.866,0.5,0).
        float rad = Mathf.Deg2Rad * _angle;
        Vector3 result = new Vector3(Mathf.Cos(rad), Mathf.Sin(rad), 0f);
        result = result.normalized;

        if (_flipped == true)
        {
            result.x *= -1;
        }

        return result;
    }

    ///////////////////////////////////////////////////////////////////////////////////////////////

    // only x or y can be used accurately, do not use on endless y lifting levels

    public static float GetLengthOfDirectionVectorToYValue(Vector3 _begin, Vector3 _direction, float yValue)
    {
        // Returns the factor t with _begin.y + t * _direction.y = yValue; it is a distance only
        // when _direction has unit length. Example: begin y 2, direction y 4 and yValue 10 give 2.
        // A direction with y 0 divides by zero and yields an infinite or NaN float.
        return (yValue - _begin.y) / _direction.y;
    }

    /// <summary>
    /// Returns the angle of the given direction vector, as being a single vector without any source point, in relation to the global right vector.
    /// </summary>
    public static float GetAngleFromDirection(Vector3 _direction)
    {
        return GetAngleFromDirection(_direction, false);
    }

    /// <summary>
    /// Returns the angle of the given direction vector, as being a single vector without any source point, in relation to the global right vector.
    /// </summary>
    public static float GetAngleFromDirection(Vector3 _direction, bool _flipped)
    {
        return GetAngleFromDirection(_direction, _flipped, false);
    }

    /// <summary>
    /// Returns the angle of the given direction vector, as being a single vector without any source point, in relation to the global right or left vector, if flipped.
    /// Possibility to use negative angle values, to be able to define hill or ground angles.
    /// </summary>
    public static float GetAngleFromDirection(Vector3 _direction, bool _flipped, bool _negativeValues)
    {
        // Vector3.Angle gives an unsigned 0..180, so it cannot tell up from down; with
        // _negativeValues, a downward y makes the result negative. Example: (1,-1) gives 45, or
        // -45 with negative values. Flipped measures from -x, so (-1,1) gives 45.
        float negAngle = 1.0f;

        if (_negativeValues == true)
        {
            if (_direction.y < 0)
            {
                negAngle = -1.0f;
            }
        }

        if (_flipped == false)
        {
            return Vector3.Angle(Vector3.right, _direction) * negAngle;
        }
        else
        {
            return Vector3.Angle(Vector3.left, _direction) * negAngle;
        }
    }

    ///////////////////////////////////////////////////////////////////////////////////////////////

    public static bool IsPointInGUIElement(Vector2 obj, Vector2 guiCenter, Vector2 guiSize)
    {
        // Axis-aligned box test with inclusive edges. Example: centre (100,50) and size (40,20)
        // cover x 80..120 and y 40..60, so (120,60) is inside.
        float hWidth = guiSize.x / 2.0f;
        float hHeight = guiSize.y / 2.0f;

        if ((obj.x >= guiCenter.x - hWidth) && (obj.x <= guiCenter.x + hWidth)
        && (obj.y >= guiCenter.y - hHeight) && (obj.y <= guiCenter.y + hHeight))
        {
            return true;
        }
        return false;
    }

    public static float CalcGuiXPositionStep(float _pixel)
    {
        // Converts a pixel count to a fraction of the screen width; 80 px on an 800-px-wide screen
        // gives 0.1.
        return _pixel / Screen.width;
    }

    public static float CalcGuiYPositionStep(float _pixel)
    {
        // Converts a pixel count to a fraction of the screen height; 60 px on a 600-px-high screen
        // gives 0.1.
        return _pixel / Screen.height;
    }

    public static float CalcTargetTouchYOffset(float _zoomFactor, float _factorInch)
    {
        // Converts a physical length to world units: inches times dpi gives pixels, dividing by
        // the game's pixels per unit gives world units, and zoom scales the result. Example: 0.5
        // inch at 320 dpi is 160 px; with 100 px per unit and zoom 2 that is 3.2.
        float nHeightPX = Screen.dpi * _factorInch;
        float nHeightWU = nHeightPX / CGameGlobals.pixelPerUnit;
        float nHeightTO = nHeightWU * _zoomFactor;

        return nHeightTO;
    }

    ///////////////////////////////////////////////////////////////////////////////////////////////

    public static string GetVisibleInput(string rawInput)
    {
        // Masks the input with one '*' per character, so "abc" becomes "***"; null gives an empty
        // string. Only the length of the input shows through.
        if (rawInput == null)
        {
            return string.Empty;
        }

        string visibleInput = string.Empty;

        for (int index = 0; index < rawInput.Length; ++index)
        {
            visibleInput += "*";
        }

        return visibleInput;
    }

    ///////////////////////////////////////////////////////////////////////////////////////////////
    //Helper Funktionen für Partikelbearbeitung

    // _object.startLifetime.
    public static float ParticleGetTotaLifeTime(GameObject _object)
    {
        // Takes the largest duration + startLifetime among all particle systems in the subtree.
        // Example: systems with (2 s + 1 s) and (1.5 s + 3 s) give 4.5. A null object or a subtree
        // without systems gives 0.
        float _result = 0.0f;

        float tempLifeTime = 0;

        ParticleSystem[] particleSystems = ParticleGetParticleSystem(_object);
        if (particleSystems != null)
        {
            for (int i = 0; i < particleSystems.Length; ++i)
            {
                tempLifeTime = particleSystems[i].duration + particleSystems[i].startLifetime;

                if (tempLifeTime > _result)
                {
                    _result = tempLifeTime;
                }
            }
        }

        return _result;
    }

    /// <summary>
    /// Hole alle Particlesysteme die im Gameobject enthalten sind
    /// </summary>
    public static ParticleSystem[] ParticleGetParticleSystem(GameObject _object)
    {
        ParticleSystem[] systems = null;

        // Unity's bool conversion also treats destroyed objects as false, so they yield null just
        // like a real null.
        if (_object)
        {
            systems = _object.GetComponentsInChildren<ParticleSystem>();
        }

        return systems;
    }

    // Level Positionen testen ob sie in der arena sind.
    public static bool CheckValidLevelPosition(Vector3 objPos, float safetyDistance, Vector2 ArenaSize, Vector2 ArenaPos)
    {
        // The arena is an ArenaSize rectangle centred on ArenaPos. The left, right and bottom
        // borders allow safetyDistance beyond the edge; the top is tested against upperRight.y +
        // 1000 whatever safetyDistance is. A point exactly on an extended border counts as
        // outside. Example: a 100×50 arena at (0,0) with safety 5 needs -55 < x < 55 and -30 < y <
        // 1025.
        Vector2 lowerLeft = ArenaPos - ArenaSize * 0.5f;
        Vector2 upperRight = ArenaPos + ArenaSize * 0.5f;

        bool checkResult = true;

        // alle seiten checken
        if (objPos.x <= lowerLeft.x - safetyDistance)
            checkResult = false;
        if (objPos.x >= upperRight.x + safetyDistance)
            checkResult = false;
        if (objPos.y <= lowerLeft.y - safetyDistance)
            checkResult = false;
        if (objPos.y >= upperRight.y + 1000)
            checkResult = false;

        return checkResult;
    }

    ///////////////////////////////////////////////////////////////////////////////////////////////

    public static void ApplicationQuit()
    {
        Application.Quit();
    }

    /// <summary>
    /// Used to calculate the trajectory position given a _StartPos, a _StartVelocity, a time, _fGravity, a speedFactor and _windAcc
    /// </summary>
    public static Vector3 GetTrajectoryPosition(Vector3 _StartPos, Vector3 _StartVelocity, float _fSec, float _fGravity, float _fSpeedFactor, Vector2 _windAcc)
    {
        // Time is first scaled by _fSpeedFactor. Then x = x0 + vx·t + ½·wind.x·t² and y = y0 +
        // vy·t − ½·(gravity + wind.y)·t², so a positive wind.y adds to the downward pull. Example:
        // start (0,0), velocity (10,10), t 1, gravity 9.8, factor 1 and no wind give (10, 5.1).
        Vector3 result = _StartPos;

        _fSec *= _fSpeedFactor;
        result.x = result.x + (_windAcc.x / 2.0f * _fSec * _fSec + _StartVelocity.x * _fSec);
        result.y = result.y + (_StartVelocity.y * _fSec - ((_fGravity + _windAcc.y) * 0.5f * _fSec * _fSec));

        // Clamping für C2D alle Seiten setzen
        result = ClampWorldspaceVector(result);

        // ClampWorldspaceVector takes and returns a Vector2, so the round trip sets z to 0
        // whatever _StartPos.z was, and x and y end up within ±5000.
        return result;
    }


    /// <summary>
    /// Returns the current velocity at the given trajectory time.
    /// </summary>
    public static Vector3 GetTrajectoryVelocity(Vector3 _StartVelocity, float _fSec, float _fGravity, float _fSpeedFactor, Vector2 _windAcc)
    {
        // This is the time derivative of GetTrajectoryPosition at the same scaled time; the z of
        // _StartVelocity passes through unchanged. Example: vy 10, gravity 9.8 and t 1 give vy
        // 0.2. The speed factor scales time only, not the returned velocity.
        _fSec *= _fSpeedFactor;

        Vector3 result = _StartVelocity;

        result.x = result.x + _fSec * _windAcc.x;
        result.y = result.y - _fSec * (_fGravity + _windAcc.y);

        return result;
    }


    public static Vector2 ClampWorldspaceVector(Vector2 _position)
    {
        // Keeps x and y inside a fixed box from -5000 to 5000.
        if (_position.x > 5000)
            _position.x = 5000;

        if (_position.x < -5000)
            _position.x = -5000;

        if (_position.y > 5000)
            _position.y = 5000;

        if (_position.y < -5000)
            _position.y = -5000;

        return _position;
    }


    /// <summary>
    /// Clamps the given position x, y and z to camera viewRect
    /// </summary>
    public static Vector3 ClampCameraViewRect(Camera _camera, Vector3 _position)
    {
        // Each component is first truncated toward zero (12.9 becomes 12, -0.5 becomes 0). Then x
        // is clamped to 0..pixelWidth, y to 0..pixelHeight and z to nearClipPlane..farClipPlane.
        // Example on an 800×600 camera with near plane 0.3: (-3.7, 812.4, 0) becomes (0, 600,
        // 0.3). A null camera returns the input unchanged and unrounded.
        if (_camera == null)
            return _position;

        _position.x = (int)_position.x;
        _position.y = (int)_position.y;
        _position.z = (int)_position.z;

        if (_position.x < 0)
        {
            _position.x = 0;
        }
        else if (_position.x > _camera.pixelWidth)
        {
            _position.x = _camera.pixelWidth;
        }
        if (_position.y < 0)
        {
            _position.y = 0;
        }
        else if (_position.y > _camera.pixelHeight)
        {
            _position.y = _camera.pixelHeight;
        }
        if (_position.z < _camera.nearClipPlane)
        {
            _position.z = _camera.nearClipPlane;
        }
        else if (_position.z > _camera.farClipPlane)
        {
            _position.z = _camera.farClipPlane;
        }

        return _position;
    }

    /// <summary>
    /// Clamps the given viewportPosition x, y and z in a range from 0 to 1
    /// </summary>
    public static Vector3 ClampCameraViewPortRect(Camera _camera, Vector3 _position)
    {
        // The camera is only checked for null and not used otherwise. Each component, z included,
        // is clamped to 0..1.
        if (_camera == null)
            return _position;

        if (_position.x < 0.0f)
        {
            _position.x = 0.0f;
        }
        else if (_position.x > 1.0f)
        {
            _position.x = 1.0f;
        }
        if (_position.y < 0.0f)
        {
            _position.y = 0.0f;
        }
        else if (_position.y > 1.0f)
        {
            _position.y = 1.0f;
        }
        if (_position.z < 0.0f)
        {
            _position.z = 0.0f;
        }
        else if (_position.z > 1.0f)
        {
            _position.z = 1.0f;
        }

        return _position;
    }

    /// <summary>
    /// Used to calculate the trajectory position given a _StartPos, a _StartVelocity, a time, _fGravity and a speedFactor
    /// </summary>
    public static Vector3 GetTrajectoryLinePosition(Vector3 _StartPos, Vector3 _StartVelocity, float _fSec, float _fGravity, float _fSpeedFactor)
    {
        // Gives the straight-line position at the same scaled time, with no gravity or wind; z is
        // kept from _StartPos.
        Vector3 result = _StartPos;

        _fSec *= _fSpeedFactor;
        result.x = result.x + _StartVelocity.x * _fSec;
        result.y = result.y + _StartVelocity.y * _fSec;

        return result;
    }

    public static float GetTrajectoryYMax(Vector3 _StartPos, Vector3 _StartVelocity, float _fAngle, float _fGravity, float _fSpeedFactor, Vector2 _windAcc)
    {
        if (_fGravity == 0.0f)
            return -1.0f;

        // Example: 45°, speed 10 and gravity 10 with no wind give sin² = 0.5, so the apex is 0.5 ·
        // 0.5 · 100 / 10 = 2.5 above the start. Only the speed's magnitude is used, not its
        // direction.
        float mag = Vector3.Magnitude(_StartVelocity);
        // Apex height from v²·sin²/(2g), with wind y added to gravity. A gravity of 0 is answered
        // with -1 instead of dividing by zero, so -1 is also a possible real result.
        float maxY = _StartPos.y + Mathf.Sin(Mathf.Deg2Rad * _fAngle) * Mathf.Sin(Mathf.Deg2Rad * _fAngle) * .5f * (mag * mag / (_fGravity + _windAcc.y));
        return maxY;
    }

    public static float GetTrajectoryXForMaxY(Vector3 _StartPos, Vector3 _StartVelocity, float _fAngle, float _fGravity, float _fSpeedFactor)
    {
        if (_fGravity == 0.0f)
            return -1.0f;

        // Adds the horizontal distance to the apex, sin(2θ)·v²/(2g), to the start x; wind plays no
        // part here. Example: 45°, speed 10 and gravity 10 give 5. Zero gravity returns -1.
        float mag = Vector3.Magnitude(_StartVelocity);
        float xForMaxBound = _StartPos.x + Mathf.Sin(2 * (Mathf.Deg2Rad * _fAngle)) * .5f * (mag * mag / _fGravity);
        return xForMaxBound;
    }

    public static float GetTrajectoryYPosition(float _xPos, Vector3 _StartPos, Vector3 _StartVelocity, float _fGravity, float _fSpeedFactor, Vector2 _windAcc)
    {
        // The time to reach _xPos is the distance divided by the horizontal speed, both taken as
        // absolute values, so it assumes the shot heads toward _xPos. GetTrajectoryPosition
        // multiplies t by the speed factor again, so the effective time is |Δx| / |vx|. Example:
        // Δx 10, vx 10 and factor 2 give t 0.5, which is scaled back to 1. The -1 returned for
        // zero vx or factor looks the same as a real y of -1.
        if (_StartVelocity.x == 0.0f || _fSpeedFactor == 0.0f)
        {
            return -1.0f;
        }

        float t = Mathf.Abs(_StartPos.x - _xPos) / Mathf.Abs(_StartVelocity.x * _fSpeedFactor);

        return GetTrajectoryPosition(_StartPos, _StartVelocity, t, _fGravity, _fSpeedFactor, _windAcc).y;
    }

    /////////////////////////////////////////////////////////////////////////////////////////////////
    ///  SHOOT HELPER FUNCTIONS
    /////////////////////////////////////////////////////////////////////////////////////////////////	
    public static bool GetSpeedAndAngle(Vector2 delta, float angleMin, float angleMax, float angleStepSize, float additionalPower, float powerMax, float powerMultiplicator, Vector2 acceleration, out float angle, out float power)
    {
        // Normalization Process
       
        float unitYOffset = 0.0001f;

        // Searches for a launch power over a range of angles. It first builds a frame in which the
        // acceleration points straight down. Then it steps the angle from angleMin by
        // angleStepSize and keeps the first angle whose power is finite and within 0..powerMax.
        // accel is the unit vector opposite the acceleration, which is "up" in that frame.
        Vector2 accel = acceleration.normalized * -1.0f;

        // Y Offset - start by 90  + angle of accelleration going opposite way.
        float _fAngleOffset = 0.0f;
        // Asin only gives -90..90°, so the cosine test picks between that angle and π minus it to
        // match accel.y; _fAngleOffset becomes the frame's rotation. For plain downward gravity
        // (0,-g), accel is (0,1), asin gives 0, and cos 0 − 1 = 0 < 0.0001, so the offset is 0.
        float angleAccelToNegXAxis = (float)Mathf.Asin((float)(-1 * accel.x));
        if (angleAccelToNegXAxis < 0)
        {
            if (Mathf.Cos(angleAccelToNegXAxis + (2 * Mathf.PI)) - accel.y < unitYOffset)
            {
                _fAngleOffset = angleAccelToNegXAxis + (360.0f * Mathf.Deg2Rad);
            }
            else
            {
                _fAngleOffset = (Mathf.PI - (angleAccelToNegXAxis));
            }
        }
        else
        {
            if (Mathf.Cos(angleAccelToNegXAxis) - accel.y < unitYOffset)
            {
                _fAngleOffset = angleAccelToNegXAxis;
            }
            else
            {
                _fAngleOffset = (Mathf.PI - (angleAccelToNegXAxis));
            }
        }

        _fAngleOffset *= Mathf.Rad2Deg;

        // Rotate dependent on acceleration current event is there is a compensation
        Func<Vector2, Vector2> rotate = (Vector2 v) => {
            return new Vector2(
                    v.x * accel.y + v.y * accel.x,
                    -v.x * accel.x + v.y * accel.y
                );
        };

        // rotate maps delta into the acceleration frame. With accel (0,1) it is the identity, so
        // delta is unchanged.
        delta = rotate(delta);

        angleMin = angleMin + _fAngleOffset;
        bool _fAngleOffsetZeroMinOverflow = false; // non usable angle situation 359 * -1, 360
        // Both limits are shifted by the offset and wrapped into the range up to 180. If angleMin
        // wraps, the flag adds the 360 back later so that the returned angle comes out right.
        if (angleMin > 180.0f)
        {
            // only movement 360 / -1
            angleMin = angleMin - 360.0f;
            _fAngleOffsetZeroMinOverflow = true;
        }

        angleMax = angleMax + _fAngleOffset;
        if (angleMax > 180.0f)
        {
            angleMax = angleMax - 360.0f;
        }
		
		power = 0.0f;
		
        while (angleMin <= angleMax && angleMin < 90.0f)
        {
            // Projectile formula v = sqrt(g·dx² / (2·cos²θ·(dx·tanθ − dy))), then divided by
            // powerMultiplicator and reduced by additionalPower. Example: delta (10,0),
            // |acceleration| 10, θ 45°, multiplicator 1 and additional 0 give sqrt(500 / 0.5 / 10)
            // = 10. Angles that cannot reach the target give NaN or negative values.
            power = Mathf.Sqrt((0.5f * acceleration.magnitude * delta.x * delta.x) / Mathf.Pow((Mathf.Cos((Mathf.Deg2Rad * angleMin))), 2) / (delta.x * Mathf.Tan((Mathf.Deg2Rad * angleMin)) - delta.y)) / powerMultiplicator - additionalPower;

            // A usable power ends the search at the current angle. Negative, infinite or NaN
            // values reset power to 0 and the next angle is tried. The loop also ends at 90°,
            // where tan has no finite value.
            if (power < 0.0f || power > powerMax || power == Mathf.NegativeInfinity || power == Mathf.Infinity || float.IsNaN(power))
            {
                if (power > powerMax)
                {
                }
                else
                {
                    power = 0.0f;
				}
            }
            else
            {
	            break;
            }
			
			angleMin += angleStepSize;
        }
		
		// A power of 0 means no angle worked, so the angle is set to 0 and false is returned.
		if (power == 0.0f)
		{
            angle = 0.0f;
            return false;
        }

        // After the wrap is undone, subtracting the offset turns the frame angle back into a world
        // angle. C# % keeps the sign of its left operand, so the result can be negative.
        if (_fAngleOffsetZeroMinOverflow == true)
        {
            angleMin = angleMin + 360.0f; // 360 / - 1 situation -> correct.
        }

        // convert into readable angle
        angle = (angleMin - _fAngleOffset) % 360;

        return true;
    }
	
	// Calculates the time needed until the trajectory has reached the given xPosition.
    public static float GetTrajectoryTime(float _xPos, Vector3 _StartPos, Vector3 _StartVelocity, float _fGravity, float _fSpeedFactor)
    {
        // Gives the same time as GetTrajectoryYPosition, in unscaled units: |Δx| / |vx · factor|.
        // Example: Δx 10, vx 5 and factor 2 give 1. -1 signals a zero vx or factor.
        if (_StartVelocity.x == 0.0f || _fSpeedFactor == 0.0f)
        {
            return -1.0f;
        }

        return Mathf.Abs(_StartPos.x - _xPos) / Mathf.Abs(_StartVelocity.x * _fSpeedFactor);
    }

    /// <summary>
    /// Returns the x position for a given y position on the current trajectory.
    /// </summary>
    /// <param name="_yPos">The y position for which to get the x.</param>
    /// <returns>An x position.</returns>
    public static float GetTrajectoryXPosition(float _yPos, Vector3 _StartPos, Vector3 _StartVelocity, float _fGravity, float _fSpeedFactor, Vector2 _windAcc)
    {
        // Solves the y equation of GetTrajectoryPosition for time. With G = gravity + wind.y and f
        // the speed factor, y(t) = _yPos becomes t² − 2p·t + q = 0, so t = p ± √(p² − q). x is
        // then read at that time, wind included.
        if (_fGravity == 0.0f)
        {
            return -1.0f;
        }

        //precalc solve function
        float p = _StartVelocity.y / ((_fGravity + _windAcc.y) * _fSpeedFactor);
        float q = (_yPos - _StartPos.y) / ((_fGravity + _windAcc.y) * 0.5f * _fSpeedFactor * _fSpeedFactor);

        // get positiv and negativ result
        float t1 = p + Mathf.Sqrt(p * p - q);
        // t1 is the later root, the descending crossing, and is preferred when positive; t2 is
        // used only otherwise. Example: vy 10, G 10, f 1, start y 0 and _yPos 0 give p 1 and q 0,
        // so t1 is 2 and t2 is 0, and x at t 2 is returned. For a _yPos above the apex, p² − q is
        // negative, both roots are NaN, both tests fail and 0 is returned.
        float t2 = p - Mathf.Sqrt(p * p - q);

        // return more important positiv.
        if (t1 > 0.0f)
        {
            // first collision maybe no hill improve
            Vector3 collisionPos = GetTrajectoryPosition(_StartPos, _StartVelocity, t1, _fGravity, _fSpeedFactor, _windAcc);
            return collisionPos.x;
        }
        else if (t2 > 0.0f)
        {
            return GetTrajectoryPosition(_StartPos, _StartVelocity, t2, _fGravity, _fSpeedFactor, _windAcc).x;
        }

        return 0.0f;
    }

    ///////////////////////////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// calc sample points between points and check 
    /// to secure fast hits, calc trajectory between trajectory points -> more expensive!
    /// </summary>
    public static bool CheckForTrajectoryCollision(MeshCollider[] collider, Vector2[] trajectory)
    {
        // Walks the trajectory as a polyline for each collider in turn and returns true at the
        // first segment that hits. It returns false for a null or empty trajectory, a null
        // collider array, or when nothing is hit. Each segment is a ray from begin toward end,
        // limited to the segment's length.
        if (trajectory == null || trajectory.Length == 0 || collider == null)
            return false;

        float triggerWidth = 5; // distance in pixel /unit
        int doubleTriggerStride = 3;

        // for all given collider check for hit
        foreach (MeshCollider col in collider)
        {
            if (col != null)
            {
                // Repeated points are skipped, and begin moves only past distinct points.
                Vector2 begin = trajectory[0];
                // separates trajectory into pieces.
                for (int i = 1; i < trajectory.Length; ++i)
                {
                    Vector2 end = trajectory[i];
                    if (end != begin)
                    {
                        Vector2 dir = end - begin;

                        // the segment perpendicular to of the trajectory
                        Vector2 lineSegmentPerpendicularTrajectory = new Vector2(dir.y, -dir.x);
                        lineSegmentPerpendicularTrajectory.Normalize();

                        // ray of current segment
                        Ray rayCurrent = new Ray(begin, dir.normalized);

                        // check for double hit maybe test only 30 degree
                        bool test2 = ((i - 1) % doubleTriggerStride == 0) && (i + doubleTriggerStride < trajectory.Length);
                        // Every third segment (i = 1, 4, 7, …) with at least three more points
                        // ahead also casts two side rays. They start triggerWidth units to either
                        // side along the segment's normal and run to the point three ahead.
                        // Example: with 10 points, side rays are cast at i 1 and 4; i 7 would need
                        // index 10, which does not exist.
                        Ray rayTriggerLeft = new Ray();
                        Ray rayTriggerRight = new Ray();
                        float nextTriggerLength = 0.0f;
                        if (test2)
                        {
                            Vector2 nextTriggerDir = trajectory[i - 1 + doubleTriggerStride] - begin;
                            nextTriggerLength = nextTriggerDir.magnitude;

                            // trigger left / right
                            rayTriggerLeft = new Ray(begin + (lineSegmentPerpendicularTrajectory * triggerWidth), nextTriggerDir);
                            rayTriggerRight = new Ray(begin + (lineSegmentPerpendicularTrajectory * -triggerWidth), nextTriggerDir);

                            // help check
                            Debug.DrawRay(rayTriggerLeft.origin, rayTriggerLeft.direction * nextTriggerLength, Color.gray, 1.0f, false);
                            Debug.DrawRay(rayTriggerRight.origin, rayTriggerRight.direction * nextTriggerLength, Color.gray, 1.0f, false);
                        }

                        float dirMag = dir.magnitude;
                        if (dirMag < 1)
                        {
                            dirMag = 1;
                        }

                        // Debug.DrawRay only draws in the editor's scene view and does not affect
                        // the hit test.
                        Debug.DrawRay(begin, dir, Color.red, 0.5f);
                        Debug.DrawRay(begin, dir, Color.red, 1.0f, false);

                        // The side rays are tested before the segment ray. The Vector2 points
                        // become ray origins at z 0, and MeshCollider.Raycast tests only that one
                        // collider.
                        RaycastHit hit;
                        // hit check
                        if ((test2 && (col.Raycast(rayTriggerRight, out hit, nextTriggerLength) || col.Raycast(rayTriggerLeft, out hit, nextTriggerLength)))
                            || col.Raycast(rayCurrent, out hit, dir.magnitude)
                            )
                        {
                            // First Hit
                            return true;
                        }

                        begin = end; // select next segment
                    }
                }
            }
        }

        return false;
    }

    ///////////////////////////////////////////////////////////////////////////////////////////////

    public static string GetPostfix(string _string, char _splitChar)
    {
        // Returns the text after the last _splitChar, or the whole string when the character is
        // absent. Example: "level_02_boss" with '_' gives "boss"; a trailing separator gives an
        // empty string.
        string postfix = string.Empty;
        string[] allStrings = _string.Split(_splitChar);

        if (allStrings != null)
        {
            if (allStrings.Length > 0)
            {
                postfix = allStrings[allStrings.Length - 1];
            }
        }

        return postfix;
    }

    ///////////////////////////////////////////////////////////////////////////////////////////////

    public static Mesh CreateMesh(float _Width, float _Height)
    {
        // Builds one segment each way, UVs 0..1, centred, in the xy plane.
        return CreateMesh(_Width, _Height, 1, 1, 1, 1, CUnityUtils.AnchorPoint.Center, CUnityUtils.Orientation.Vertical);
    }

    public static Mesh CreateMesh(float _Width, float _Height, int _WidthSegments, int _HeightSegments, float _UvScaleU, float _UvScaleV)
    {
        // Centred in the xy plane, with the chosen segment counts and UV scale.
        return CreateMesh(_Width, _Height, _WidthSegments, _HeightSegments, _UvScaleU, _UvScaleV, CUnityUtils.AnchorPoint.Center, CUnityUtils.Orientation.Vertical);
    }

    public static Mesh CreateMeshUVScale(float _Width, float _Height, float _UvScaleU, float _UvScaleV)
    {
        // One segment with scaled UVs; a scale of 2 spans the texture coordinates 0..2 across the
        // quad.
        return CreateMesh(_Width, _Height, 1, 1, _UvScaleU, _UvScaleV, CUnityUtils.AnchorPoint.Center, CUnityUtils.Orientation.Vertical);
    }
    ///////////////////////////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// Create a quad (plane) mesh in the xz or xy plane, positioned by the given anchor point.
    /// </summary>
    public static Mesh CreateMesh(float _Width, float _Height, int _WidthSegments, int _HeightSegments, float _UvScaleU, float _UvScaleV, AnchorPoint _Anchor, Orientation _Orientation)
    {
        int i = 0;

        Vector2 anchorOffset;
        // anchorOffset is the anchor's position relative to the quad's centre, and subtracting it
        // below puts the anchor at the mesh origin. Example: TopLeft on a 4×2 quad gives (-2,1),
        // so x spans 0..4 and y spans -2..0, with the top-left corner at (0,0).
        switch (_Anchor)
        {

            case AnchorPoint.TopLeft:
                anchorOffset = new Vector2(-_Width / 2.0f, _Height / 2.0f);
                break;
            case AnchorPoint.TopHalf:
                anchorOffset = new Vector2(0, _Height / 2.0f);
                break;
            case AnchorPoint.TopRight:
                anchorOffset = new Vector2(_Width / 2.0f, _Height / 2.0f);
                break;
            case AnchorPoint.RightHalf:
                anchorOffset = new Vector2(_Width / 2.0f, 0);
                break;
            case AnchorPoint.BottomRight:
                anchorOffset = new Vector2(_Width / 2.0f, -_Height / 2.0f);
                break;
            case AnchorPoint.BottomHalf:
                anchorOffset = new Vector2(0, -_Height / 2.0f);
                break;
            case AnchorPoint.BottomLeft:
                anchorOffset = new Vector2(-_Width / 2.0f, -_Height / 2.0f);
                break;
            case AnchorPoint.LeftHalf:
                anchorOffset = new Vector2(-_Width / 2.0f, 0);
                break;
            // Center, and any value not listed here, gets no offset.
            default:
            case AnchorPoint.Center:
                anchorOffset = Vector2.zero;
                break;
        }

        Mesh mesh = new Mesh();

        int hCount2 = _WidthSegments + 1;
        int vCount2 = _HeightSegments + 1;
        // vertexCount is the length of the triangle index array: 6 indices (two triangles) per
        // cell. Example: 2×3 segments give 3×4 = 12 vertices and 36 indices.
        int vertexCount = _WidthSegments * _HeightSegments * 6;
        int numVertices = hCount2 * vCount2;

        Vector3[] vertices = new Vector3[numVertices];
        Vector2[] uv = new Vector2[numVertices];
        int[] triangles = new int[vertexCount];
        i = 0;

        // Each cell spans startX by startY in space and uvFactor of the UV range, scaled by
        // _UvScaleU and _UvScaleV; with 4 width segments a cell covers 0.25 of U at scale 1.
        // Segment counts must be at least 1.
        float uvFactorX = 1.0f / _WidthSegments;
        float uvFactorY = 1.0f / _HeightSegments;
        float startX = _Width / _WidthSegments;
        float startY = _Height / _HeightSegments;

        for (float y = 0.0f; y < vCount2; y++)
        {
            for (float x = 0.0f; x < hCount2; x++)
            {
                // Vertices are stored row by row with x inner, so a vertex index is row * hCount2
                // + column, which the triangle loop relies on.
                if (_Orientation == Orientation.Horizontal)
                    vertices[i] = new Vector3((x * startX) - _Width / 2 - anchorOffset.x, 0, (y * startY) - _Height / 2 - anchorOffset.y);
                else
                    vertices[i] = new Vector3((x * startX) - _Width / 2 - anchorOffset.x, (y * startY) - _Height / 2 - anchorOffset.y, 0);

                uv[i++] = new Vector2(x * uvFactorX * _UvScaleU, y * uvFactorY * _UvScaleV);
            }
        }
        i = 0;

        for (int j = 0; j < _HeightSegments; j++)
        {
            for (int k = 0; k < _WidthSegments; k++)
            {
                // Each cell uses the corners bottom-left, top-left, bottom-right and then
                // top-left, top-right, bottom-right. Example: cell (0,0) with hCount2 3 gives
                // (0,3,1) and (3,4,1).
                triangles[i] = (j * hCount2) + k;
                triangles[i + 1] = ((j + 1) * hCount2) + k;
                triangles[i + 2] = (j * hCount2) + k + 1;

                triangles[i + 3] = ((j + 1) * hCount2) + k;
                triangles[i + 4] = ((j + 1) * hCount2) + k + 1;
                triangles[i + 5] = (j * hCount2) + k + 1;
                i += 6;
            }
        }

        mesh.vertices = vertices;
        mesh.uv = uv;
        mesh.triangles = triangles;
        // Normals are computed from the triangles and their winding set above.
        mesh.RecalculateNormals();

        return mesh;
    }

    public static bool getNetworkAvailable()
    {
        // True whenever Unity reports any reachability other than NotReachable; it does not check
        // that any server answers.
        return !(Application.internetReachability == NetworkReachability.NotReachable);
    }
    ///////////////////////////////////////////////////////////////////////////////////////////////

    public static Vector3 GetMousePosNormalized()
    {
        Vector3 mousePos = Input.mousePosition;
        // Divides by the resolution held by CGuiManager, not by Screen; when the two agree, x and
        // y run from 0 to 1. z stays as Input.mousePosition gives it.
        mousePos.x = mousePos.x / CGuiManager.Instance.ScreenResolution.x;
        mousePos.y = mousePos.y / CGuiManager.Instance.ScreenResolution.y;
        return mousePos;
    }

    ///////////////////////////////////////////////////////////////////////////////////////////////

    public static void WriteToStream(System.IO.Stream _Stream, Vector2 _Value)
    {
        // Writes the components in x, y order; ReadFromStreamVector2 reads them back in the same
        // order.
        CUtils.WriteToStream(_Stream, _Value.x);
        CUtils.WriteToStream(_Stream, _Value.y);
    }

    public static void WriteToStream(System.IO.Stream _Stream, Vector3 _Value)
    {
        // Writes x, y, z, matching ReadFromStreamVector3.
        CUtils.WriteToStream(_Stream, _Value.x);
        CUtils.WriteToStream(_Stream, _Value.y);
        CUtils.WriteToStream(_Stream, _Value.z);
    }

    public static void WriteToStream(System.IO.Stream _Stream, Vector4 _Value)
    {
        // Writes x, y, z, w, matching ReadFromStreamVector4.
        CUtils.WriteToStream(_Stream, _Value.x);
        CUtils.WriteToStream(_Stream, _Value.y);
        CUtils.WriteToStream(_Stream, _Value.z);
        CUtils.WriteToStream(_Stream, _Value.w);
    }

    public static void WriteToStream(System.IO.Stream _Stream, Color _Value)
    {
        // Writes the colour as r, g, b, a, matching ReadFromStreamColor.
        CUtils.WriteToStream(_Stream, _Value.r);
        CUtils.WriteToStream(_Stream, _Value.g);
        CUtils.WriteToStream(_Stream, _Value.b);
        CUtils.WriteToStream(_Stream, _Value.a);
    }

    public static void WriteToStream(System.IO.Stream _Stream, Vector2[] _Value)
    {
        // A null array writes only a zero count, so it reads back as an empty array, not null.
        // Otherwise the length comes first, followed by each element.
        if (_Value == null)
        {
            CUtils.WriteToStream(_Stream, 0);
            return;
        }

        CUtils.WriteToStream(_Stream, _Value.Length);
        for (int i = 0; i < _Value.Length; ++i)
        {
            WriteToStream(_Stream, _Value[i]);
        }
    }

    public static void WriteToStream(System.IO.Stream _Stream, Vector3[] _Value)
    {
        if (_Value == null)
        {
            CUtils.WriteToStream(_Stream, 0);
            return;
        }

        CUtils.WriteToStream(_Stream, _Value.Length);
        for (int i = 0; i < _Value.Length; ++i)
        {
            WriteToStream(_Stream, _Value[i]);
        }
    }

    public static void WriteToStream(System.IO.Stream _Stream, Vector4[] _Value)
    {
        if (_Value == null)
        {
            CUtils.WriteToStream(_Stream, 0);
            return;
        }

        CUtils.WriteToStream(_Stream, _Value.Length);
        for (int i = 0; i < _Value.Length; ++i)
        {
            WriteToStream(_Stream, _Value[i]);
        }
    }

    public static void WriteToStream(System.IO.Stream _Stream, Color[] _Value)
    {
        if (_Value == null)
        {
            CUtils.WriteToStream(_Stream, 0);
            return;
        }

        CUtils.WriteToStream(_Stream, _Value.Length);
        for (int i = 0; i < _Value.Length; ++i)
        {
            WriteToStream(_Stream, _Value[i]);
        }
    }

    /// <summary>
    /// C# evaluates arguments left to right, so the reads take x and then y, matching
    /// WriteToStream.
    /// </summary>
    public static Vector2 ReadFromStreamVector2(System.IO.Stream _Stream) { return new Vector2(CUtils.ReadFromStreamFloat(_Stream), CUtils.ReadFromStreamFloat(_Stream)); }

    /// <summary>
    /// Three floats are read into a Vector4 whose w is 0, and the implicit conversion to Vector3
    /// keeps x, y and z.
    /// </summary>
    public static Vector3 ReadFromStreamVector3(System.IO.Stream _Stream) { return new Vector4(CUtils.ReadFromStreamFloat(_Stream), CUtils.ReadFromStreamFloat(_Stream), CUtils.ReadFromStreamFloat(_Stream)); }

    public static Vector4 ReadFromStreamVector4(System.IO.Stream _Stream) { return new Vector4(CUtils.ReadFromStreamFloat(_Stream), CUtils.ReadFromStreamFloat(_Stream), CUtils.ReadFromStreamFloat(_Stream), CUtils.ReadFromStreamFloat(_Stream)); }

    public static Color ReadFromStreamColor(System.IO.Stream _Stream) { return new Color(CUtils.ReadFromStreamFloat(_Stream), CUtils.ReadFromStreamFloat(_Stream), CUtils.ReadFromStreamFloat(_Stream), CUtils.ReadFromStreamFloat(_Stream)); }

    public static Vector2[] ReadFromStreamVector2Array(System.IO.Stream _Stream)
    {
        // Reads the count written by the array WriteToStream and then exactly that many elements;
        // a count of 0 gives an empty array.
        int size = CUtils.ReadFromStreamInt(_Stream);
        Vector2[] result = new Vector2[size];

        for (int i = 0; i < size; ++i)
        {
            result[i] = ReadFromStreamVector2(_Stream);
        }

        return (result);
    }

    public static Vector3[] ReadFromStreamVector3Array(System.IO.Stream _Stream)
    {
        // Same layout as the Vector2 array: a count, then three floats per element.
        int size = CUtils.ReadFromStreamInt(_Stream);
        Vector3[] result = new Vector3[size];

        for (int i = 0; i < size; ++i)
        {
            result[i] = ReadFromStreamVector3(_Stream);
        }

        return (result);
    }

    public static Vector4[] ReadFromStreamVector4Array(System.IO.Stream _Stream)
    {
        // Same layout: a count, then four floats per element.
        int size = CUtils.ReadFromStreamInt(_Stream);
        Vector4[] result = new Vector4[size];

        for (int i = 0; i < size; ++i)
        {
            result[i] = ReadFromStreamVector4(_Stream);
        }

        return (result);
    }

    public static Color[] ReadFromStreamColorArray(System.IO.Stream _Stream)
    {
        // Same layout: a count, then r, g, b, a per colour.
        int size = CUtils.ReadFromStreamInt(_Stream);
        Color[] result = new Color[size];

        for (int i = 0; i < size; ++i)
        {
            result[i] = ReadFromStreamColor(_Stream);
        }
        return (result);

    }
    ///////////////////////////////////////////////////////////////////////////////////////////////
    /////////////////////////////////////// Helper Struct stuff ///////////////////////////////////
    ///////////////////////////////////////////////////////////////////////////////////////////////

    // Alignment of Anchor points
    public enum AnchorPoint
    {
        /// <summary>
        /// Each value names the point of the quad that CreateMesh places at the mesh origin.
        /// </summary>
        TopLeft,
        TopHalf,
        TopRight,
        RightHalf,
        BottomRight,
        BottomHalf,
        BottomLeft,
        LeftHalf,
        Center
    }
    public enum Orientation
    {
        /// <summary>
        /// Horizontal builds in the xz plane at y 0 and Vertical in the xy plane at z 0, in both
        /// CreatePlane and CreateMesh.
        /// </summary>
        Horizontal,
        Vertical
    }
}
