/*
 * Collects the Image, Renderer, Animator and ParticleSystem components that
 * Helper.GetAllComponents finds on this GameObject, once in Awake, and switches them off or back
 * on together. Hide records each Image's and Renderer's current enabled flag before disabling it,
 * freezes and disables animators, and stops particles. View writes the recorded flags back,
 * resumes animators at speed 1 and replays particles. Renderer sorting orders captured in Awake
 * serve later as offsets for SetSortingCanvas. The enabled-flag arrays hold meaningful values only
 * after a Hide, so the expected order is Hide then View.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// Controles every Render in GameObject(hide/view)
/// </summary>
public class RenderGroups : MonoBehaviour
{
	private Image[] m_Images;
	/// <summary>
	/// Enabled state of each image saved by the last Hide, parallel to m_Images; every entry is
	/// false until Hide runs.
	/// </summary>
	private bool[] m_ImagesEnable;
	private Renderer[] m_Renderes;
	private bool[] m_RenderesEnable;
	/// <summary>
	/// Sorting order of each renderer as found in Awake, kept as a base offset for
	/// SetSortingCanvas.
	/// </summary>
	private int[] m_SortingOrders;

	private Animator[] m_Animators;
	private ParticleSystem[] m_ParticleSystems;

	[SerializeField]
	private bool m_IsHideOnAwake = false;

	protected virtual void Awake()
	{
		// get image
		List<Image> imageList = new List<Image>(); ;
		imageList = Helper.GetAllComponents<Image>(this.gameObject);
		// Each array stays null when no component of its type is found, which is why every loop
		// below checks for null first.
		if (imageList.Count > 0) {
			m_Images = imageList.ToArray(); ;
			m_ImagesEnable = new bool[m_Images.Length];
		}

		// get render
		List<Renderer> rendererList = new List<Renderer>();
		rendererList = Helper.GetAllComponents<Renderer>(this.gameObject);
		if (rendererList.Count > 0) {
			m_Renderes = rendererList.ToArray();
			m_RenderesEnable = new bool[m_Renderes.Length];
			m_SortingOrders = new int[m_Renderes.Length];
			for (int i = 0, max = m_SortingOrders.Length; i < max; ++i) {
				m_SortingOrders[i] = m_Renderes[i].sortingOrder;
			}
		}

		List<Animator> animatorList = new List<Animator>();
		animatorList = Helper.GetAllComponents<Animator>(this.gameObject);
		if (animatorList.Count > 0) {
			m_Animators = animatorList.ToArray();
		}

		List<ParticleSystem> particleList = new List<ParticleSystem>();
		particleList = Helper.GetAllComponents<ParticleSystem>(this.gameObject);
		if (particleList.Count > 0) {
			m_ParticleSystems = particleList.ToArray();
		}

		// Hiding here runs after all arrays are filled, so the flags it saves are the ones set up
		// in the scene.
		if (m_IsHideOnAwake) {
			this.Hide();
		}
	}

	/// <summary>
	/// Restores whatever flags Hide saved; if Hide runs twice in a row, the second call saves false
	/// for everything the first call disabled, so View then leaves those components off.
	/// </summary>
	public void View()
	{
		if (m_Images != null) {
			for (int i = 0, max = m_Images.Length; i < max; i++) {
				m_Images[i].enabled = m_ImagesEnable[i];
			}
		}
		if (m_Renderes != null) {
			for (int i = 0, max = m_Renderes.Length; i < max; i++) {
				m_Renderes[i].enabled = m_RenderesEnable[i];
			}
		}
		if (m_Animators != null) {
			for (int i = 0, max = m_Animators.Length; i < max; i++) {
				m_Animators[i].enabled = true;
				m_Animators[i].speed = 1f;
			}
		}
		if (m_ParticleSystems != null) {
			for (int i = 0, max = m_ParticleSystems.Length; i < max; i++) {
				m_ParticleSystems[i].Play(true);
			}
		}
	}

	public void Hide()
	{
		if (m_Animators != null) {
			for (int i = 0, max = m_Animators.Length; i < max; i++) {
				m_Animators[i].speed = 0f;
				m_Animators[i].enabled = false;
			}
		}
		if (m_Renderes != null) {
			for (int i = 0, max = m_Renderes.Length; i < max; i++) {
				m_RenderesEnable[i] = m_Renderes[i].enabled;
				m_Renderes[i].enabled = false;
			}
		}
		if (m_Images != null) {
			for (int i = 0, max = m_Images.Length; i < max; i++) {
				m_ImagesEnable[i] = m_Images[i].enabled;
				m_Images[i].enabled = false;
			}
		}
		if (m_ParticleSystems != null) {
			for (int i = 0, max = m_ParticleSystems.Length; i < max; i++) {
				m_ParticleSystems[i].Stop(true);
			}
		}
	}

	/// <summary>
	/// Places every renderer on the given canvas with its Awake order added to sortingOrder, which
	/// keeps their relative layering; for example, a renderer that started at order 2 gets 12 when
	/// sortingOrder is 10.
	/// </summary>
	public void SetSortingCanvas(CanvasOrderList.CanvasKind kind, int sortingOrder)
	{
		if (m_SortingOrders == null) {
			return;
		}
		for (int i = 0, max = m_SortingOrders.Length; i < max; ++i) {
			CanvasOrderList.SetObjectSortingLayer(kind, m_Renderes[i], sortingOrder + m_SortingOrders[i]);
		}
	}
}
