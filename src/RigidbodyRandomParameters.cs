using UnityEngine;

/*! Скрипт назначает рандомные параметры перемещения, которыми стартует Rigidbody объекта */

public class RigidbodyRandomParameters : MonoBehaviour {

	/// <summary>
	/// Минмальные и максимальные вектора силы перемещения объекта задаются в кубиках по осям x,y,z
	/// </summary>
	public Vector3 m_minForce = new Vector3(0f, 0.3f, 0.7f);
	/// <summary>
	/// Each axis is drawn separately between the min and max vectors, so keep every min component
	/// no greater than its max component.
	/// </summary>
	public Vector3 m_maxForce = new Vector3(0f, 0.8f, 1.7f);

	/// <summary>
	/// Минмальные и максимальные вектора момента вращения объекта задаются в кубиках по осям x,y,z
	/// Дополнительно устанавливается угловое вращение объекта
	/// </summary>
	public Vector3 m_minTorque = new Vector3(0f, 0f, 0f);
	/// <summary>
	/// With the default zero minimum and 0.5 maximum, each torque axis lands in 0 to 0.5, so spin
	/// is only ever non-negative per axis.
	/// </summary>
	public Vector3 m_maxTorque = new Vector3(0.5f, 0.5f, 0.5f);

	// Use this for initialization
	void Start () 
	{
		Rigidbody objRB = gameObject.GetComponent<Rigidbody>();
		// Without a Rigidbody on this same object the script does nothing; a Rigidbody on a child
		// is not found.
		if (objRB != null)
		{
			// скорость перемещения с ограничениями на максимум
			Vector3 forceDirVector = Vector3.zero;
			// Random.Range with floats can return either bound, so equal min and max give that
			// exact value, as on the zero x axis.
			forceDirVector.x = UnityEngine.Random.Range(m_minForce.x, m_maxForce.x);
			forceDirVector.y = UnityEngine.Random.Range(m_minForce.y, m_maxForce.y);
			forceDirVector.z = UnityEngine.Random.Range(m_minForce.z, m_maxForce.z);

			// момент вращения объекта с ограничениями на максимум
			Vector3 torqueDirVector = Vector3.zero;	
			torqueDirVector.x = UnityEngine.Random.Range(m_minTorque.x, m_maxTorque.x);
			torqueDirVector.y = UnityEngine.Random.Range(m_minTorque.y, m_maxTorque.y);
			torqueDirVector.z = UnityEngine.Random.Range(m_minTorque.z, m_maxTorque.z);
	
			// запускаем объект, чтобы он полетел
			objRB.AddForce(forceDirVector, UnityEngine.ForceMode.Impulse);

			// запускаем объект, чтобы он раскрутился
			objRB.AddTorque(torqueDirVector, UnityEngine.ForceMode.Impulse);
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
