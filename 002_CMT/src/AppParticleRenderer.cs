/*
 * Unity component that gives access to a particle object's ParticleSystem, Renderer and Transform,
 * each looked up on the GameObject on first use when not set in the inspector. It keeps the
 * current canvas kind and sorting order so the one-argument setters can change one while keeping
 * the other, and ReSetSortingOrder restores the serialized defaults. The fade logic in the other
 * part of this class also works through ThisRenderer.
 */
using UnityEngine;

public partial class AppParticleRenderer : MonoBehaviour {

	[SerializeField]
	private ParticleSystem m_ParticleSystem = null;
	public ParticleSystem ThisParticle {
		get {
			if (m_ParticleSystem == null) {
				m_ParticleSystem = gameObject.GetComponent<ParticleSystem>();
			}
			return m_ParticleSystem;
		}
	}

	[SerializeField]
	private Renderer m_Renderer = null;
	/// <summary>
	/// Virtual, so a subclass may supply another renderer; both the sorting and the fade code read
	/// the renderer through this property.
	/// </summary>
	public virtual Renderer ThisRenderer {
		get {
			if (m_Renderer == null) {
				m_Renderer = gameObject.GetComponent<Renderer>();
			}
			return m_Renderer;
		}
	}
	
	/// <summary>
	/// Write-only, and does nothing when the object has no Renderer.
	/// </summary>
	public bool IsRendererEnable {
		set {
			if(this.ThisRenderer == null) {
				return;
			}
			this.ThisRenderer.enabled = value;
		}
	}

	
	[SerializeField] protected
	CanvasOrderList.CanvasKind	m_DefaultCanvasOrderKind;
	[SerializeField] protected
	int							m_DefaultSortingOrder		= 0;
	
	/// <summary>
	/// Holds the enum's default value until a SetSorting call runs; the serialized defaults are
	/// applied only by ReSetSortingOrder.
	/// </summary>
	protected
	CanvasOrderList.CanvasKind	m_CanvasOrderKind;
	public CanvasOrderList.CanvasKind CanvasKind {
		get {
			return m_CanvasOrderKind;
		}
	}
	
	protected
	int							m_SortingOrder				= 0;
	public int SortingOrder {
		get {
			return m_SortingOrder;
		}
	}
	
	private Transform m_Transform;
	public Transform Trans {
		get {
			if (m_Transform == null) {
				m_Transform = gameObject.GetComponent<Transform>();
			}
			return m_Transform;
		}
	}



	/// <summary>
	/// Passing false keeps the local position, rotation and scale, so the object moves with its new
	/// parent instead of keeping its world placement.
	/// </summary>
	public virtual void SetParent(Transform parent) { 
		Trans.SetParent(parent, false);
	}
	
	public void SetSortingCanvas(CanvasOrderList.CanvasKind canvasOrderKind) {
		SetSortingOrder(canvasOrderKind, m_SortingOrder);
	}
	
	public void SetSortingOrder(int sortingOrder) {
		SetSortingOrder(m_CanvasOrderKind, sortingOrder);
	}
	
	public void ReSetSortingOrder() {
		SetSortingOrder(m_DefaultCanvasOrderKind, m_DefaultSortingOrder);
	}
	
	/// <summary>
	/// Every other sorting setter ends here, so an override sees each change; the values are stored
	/// before CanvasOrderList applies them to the renderer.
	/// </summary>
	public virtual void SetSortingOrder(CanvasOrderList.CanvasKind canvasOrderKind, int sortingOrder) {
		m_CanvasOrderKind		= canvasOrderKind;
		m_SortingOrder			= sortingOrder;
		
		CanvasOrderList.SetObjectSortingLayer(canvasOrderKind, this.ThisRenderer, sortingOrder);
	}
}
