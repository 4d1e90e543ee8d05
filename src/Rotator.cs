/*
 * Shows a weapon model for inspection and spins it with mouse drags. ShowWeaponModel creates the
 * weapon through WeaponsHelper and parents it under this object. It then disables the weapon's
 * line renderers, centers its mesh bounds (skipping "muzzleFlash") and switches its materials to
 * the Specular shader. Update rotates this object about Y while the left button is held inside a
 * screen area given as 0 to 1 fractions, and HideWeaponModel destroys the current model.
 */
using System;
using UnityEngine;


public class Rotator : MonoBehaviour
{
    public Vector2 m_rotatorAreaMin;
    public Vector2 m_rotatorAreaMax;

    private GameObject m_target;
    private Vector3 m_prevPos;
    /// <summary>
    /// Set when a drag ends or a model is shown, so the next drag's first frame only records a
    /// position and the model does not jump.
    /// </summary>
    private bool m_firstTime;

    void Start()
    {
        m_firstTime = true;
    }

    public void ShowWeaponModel(string weaponID)
    {
        m_firstTime = true;
        transform.rotation = Quaternion.identity;

        m_target = WeaponsHelper.createWeaponObject(weaponID);
        m_target.transform.parent = transform;

        m_target.transform.position = Vector3.zero;
        m_target.transform.localPosition = Vector3.zero;
        m_target.transform.localRotation = Quaternion.identity;
        
        LineRenderer[] lr = m_target.GetComponentsInChildren<LineRenderer>();
        foreach (LineRenderer l in lr)
        {
            l.enabled = false;
        }

        MoveObjectCenterToZero( m_target, "muzzleFlash" );
        ChangeMaterialsToSpecular( m_target );
    }

    public void HideWeaponModel()
    {
        if (m_target == null) return;
        Destroy(m_target);
    }

    static void MoveObjectCenterToZero( GameObject target , string objectToIgnore )
    {
        // The box starts as the first mesh's bounds, so the origin is not drawn in; with no mesh
        // it stays a zero box at the origin.
        Bounds bounds = new Bounds( Vector3.zero, Vector3.zero );
        bool first = true;
        MeshFilter[] meshes = target.GetComponentsInChildren<MeshFilter>();

        foreach ( MeshFilter mf in meshes )
        {
            if ( mf.name.Equals( objectToIgnore ) )
                continue;

            Bounds currentBounds = mf.sharedMesh.bounds;

            Debug.Log("-------------------------------");

            Debug.Log( mf.name );
            Debug.Log( currentBounds );
            Vector3 meshOrigin = mf.transform.TransformPoint( Vector3.zero );

            Debug.Log("-------------------------------");

            // Mesh bounds are in mesh space; offsetting them by the mesh's world origin places the
            // box without applying the mesh's rotation or scale.
            currentBounds.center += meshOrigin;

            if ( first )
                bounds = currentBounds;
            else
                bounds.Encapsulate( currentBounds );
            first = false;
        }
        
        // Setting the model's position to minus the box center moves that center onto the world
        // origin, given the box was measured with the rotator at the origin.
        target.transform.position = -bounds.center;
    }

    void Update()
    {
	  if ( needRotate() && TouchInArea(getPos()) )
      {
        Vector3 currPos = getPos();
        
		if( !m_firstTime )
		{
      		// Turns 0.5 degrees per pixel of horizontal drag; moving 20 pixels to the right gives
      		// a turn of -10 degrees about Y.
      		transform.Rotate(0, 0.5f*(m_prevPos.x - currPos.x), 0);
		} else
			m_firstTime = false;
		
		m_prevPos = currPos;
      } else
	  {
	  	m_firstTime = true;
      }
    }

    private bool TouchInArea(Vector3 pos)
    {
        // Converts pixels to screen fractions so they compare with the 0 to 1 limits; x 480 on a
        // 960-wide screen becomes 0.5. The limits themselves count as inside.
        pos.x = pos.x/Screen.width;
        pos.y = pos.y/Screen.height;

        if (pos.x < m_rotatorAreaMin.x || pos.x > m_rotatorAreaMax.x) return false;
        if (pos.y < m_rotatorAreaMin.y || pos.y > m_rotatorAreaMax.y) return false;
        return true;
    }

    private bool needRotate()
    {
        return Input.GetMouseButton( 0 );
    }

    private Vector3 getPos()
    {
        return Input.mousePosition;
    }

	static void ChangeMaterialsToSpecular(GameObject target)
	{
		Renderer[] rndrs = target.GetComponentsInChildren<Renderer>();
		foreach(Renderer rnd in rndrs)
		{
			foreach (Material m in rnd.materials)
			{
				// Shader.Find looks the shader up by name. Renderer.materials returns per-renderer
				// material instances, so shared materials of other objects keep their shader.
				m.shader = Shader.Find("Specular");
			}
		}
	}
}
