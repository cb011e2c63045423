/*
 * Turns animated characters into physics ragdolls taken from a fixed pool and later freezes them
 * into static meshes. RequestDoll queues a delayed request, and LateUpdate passes due requests to
 * ReleaseDoll, which claims a free doll slot, copies the model's pose, rebuilds its skinned meshes
 * from pooled renderers, activates the ragdoll and shortens the physics step. BakeMesh, given a
 * slot index (each doll's manager receives the swaper and its index in SpawnDolls), bakes that
 * doll into pooled static renderers and frees the slot. Update restores the physics step once no
 * slot is in use.
 */
using UnityEngine;
using System.Collections.Generic;

public class RagDollSwaper : FlowSingleton, ISingleton
{
	public static RagDollSwaper Instance;

	private Transform m_anim_Root;
	private Transform m_rag_Root;

	public GameObject ragDollPrefab;

	private GameObject m_currentDoll;

	public int maxActiveDoll = 3;
	/// <summary>
	/// Incremented in ReleaseDoll and decremented in BakeMesh; ReleaseDoll refuses a new doll once
	/// this reaches maxActiveDoll.
	/// </summary>
	private int m_activeCount = 0; //cont currently active dolls;
	private int m_currentDollIndex;

	public GameObject testGrp = null;
	private List<GameObject> m_testModels = new List<GameObject>();
	public GameObject garbage;

	private Transform m_currentGun = null;	
	private Transform m_currentGunBone = null;

	private bool m_evaluateTime = false;

	#region TIME MODIFIERS
	public bool m_allowTimeStepChange = true;
	public float m_timeStepValue = 0.25f;
	#endregion

	#region RINGFENCED DOLLS
	/// <summary>
	/// SpawnDolls grows every per-slot list by one entry per doll, so index i refers to the same
	/// pooled doll in all of them.
	/// </summary>
	private List<Transform> m_guns = new List<Transform>();
	private List<Transform> m_gunBones = new List<Transform>(); //Parent bones of the guns.

	private List<Transform> m_ragGuns = new List<Transform>();
	private List<Transform> m_ragGunWastes = new List<Transform>();
	private List<Transform> m_ragGunBones = new List<Transform>();
	private List<GameObject> m_models = new List<GameObject>();
	#endregion

	#region DYNAMIC DOLLS
	/// <summary>
	/// Scratch lists refilled for the doll being released; m_rag_meshes gets one entry for each
	/// entry in m_meshes.
	/// </summary>
	private List<SkinnedMeshRenderer> m_meshes = new List<SkinnedMeshRenderer>();	
	private List<SkinnedMeshRenderer> m_rag_meshes = new List<SkinnedMeshRenderer> ();

	private List<Transform> m_anim_bones = new List<Transform>();	
	private List<Transform> m_rag_bones = new List<Transform>();
	#endregion

	#region MAKE DOLLS
	private List<GameObject> m_dolls = new List<GameObject>();
	private List<RagdollController> m_controllers = new List<RagdollController>();
	private List<RagDollManager> m_dollManagers = new List<RagDollManager> ();
	/// <summary>
	/// True while a slot holds an active ragdoll; set in ReleaseDoll and cleared in BakeMesh.
	/// </summary>
	private List<bool> m_inUse = new List<bool>();
	#endregion

	public List<RagDollRequest> requests = new List<RagDollRequest>();

	public float m_yOffset = 0.1f; //raise the ragdolls a little
	private float m_playerSpeed = 0;

	#region OBJECT POOLING
	/// <summary>
	/// A pooled object can be reused only while it is inactive and still a child of this transform,
	/// so objects handed out and reparented elsewhere are skipped until they come back.
	/// </summary>
	private List<GameObject> m_emptyGos = new List<GameObject>();	
	private List<SkinnedMeshRenderer> m_emptyGoSMRs = new List<SkinnedMeshRenderer>();	
	private List<MeshRenderer> m_emptyGoMRs = new List<MeshRenderer>();	
	#endregion

	public class RagDollRequest
	{
		public GameObject model;
		public RagdollController controller;
		public Animator animator;
		public Vector3 dir;
		public float force;
		public bool golden;
		public float timer;
	}

	protected override void OnDestroy() 
	{
		Destroy ();
		base.OnDestroy();
	}
	
	private void Awake()
	{
		Instance = this;
		SingletonList.Add(Instance);
	}

	public void Destroy()
	{
		SingletonList.Remove(Instance);
		Instance = null;
	}

	/// <summary>
	/// Values depend on Shader.globalMaximumLOD: 400 or more gives 5 dolls and 0.5; 300 to 399
	/// gives 3 and 0.25; below 300 gives 1 and 0, which also scales every release force to zero.
	/// This runs on every enable, so the Inspector values are always replaced.
	/// </summary>
	private void OnEnable()
	{
		int graphicsLod = Shader.globalMaximumLOD;

		maxActiveDoll = 5;
		m_timeStepValue = 0.5f;
		if (graphicsLod < 400)
		{
			maxActiveDoll = 3;
			m_timeStepValue = 0.25f;
			if (graphicsLod < 300)
			{
				maxActiveDoll = 1;
				m_timeStepValue = 0f;
			}
		}
	}

	/// <summary>
	/// Sizes the pools. Multiplayer gives 30; otherwise the prop counts of the current mission are
	/// summed with a floor of 10, so props of 4 and 3 give 7, which is raised to 10.
	/// </summary>
	private int NPCCount()
	{
		int count = 0;
		if (MultiplayerManager.Instance != null)
		{
			count = 30;
		}
		else
		{
			if (MissionManager.Instance != null)
			{
				for (int i=0;i<MissionManager.Instance.CurrentMission.MissionProps.Count;i++)
				{
					count += MissionManager.Instance.CurrentMission.MissionProps[i].Count;
				}
			}
			
			if (count < 10)
			{
				count = 10;
			}
		}
		
		return count;
	}

	/// <summary>
	/// The pools are built before any request can arrive. The component then disables itself, so
	/// Update and LateUpdate do no work until RequestDoll enables it again.
	/// </summary>
	protected override void Init()
	{		
		SpawnDolls ();
		PoolGo ();
		garbage = new GameObject ("Garbage");
		garbage.transform.parent = transform;
		garbage.SetActive (false); 

		if (Application.isEditor)
		{
			if (testGrp)
			{
				m_testModels.Clear();
				foreach (Transform t in testGrp.transform)
				{
					m_testModels.Add (t.gameObject);
				}
			}
		}

		ResetTimeStep ();
		enabled = false;
	}

	private void ChangeTimeStep()
	{
		// At m_timeStepValue 0.5 this gives about 0.0121 s per physics step, at 0.25 about 0.0144
		// s, and at 0 the default 1/60 s.
		Time.fixedDeltaTime = Mathf.Lerp (0.01666667f, 0.0075f, m_timeStepValue);

		AdaptSniperSpeed ();
	}

	private void SetGodlenBulletTime()
	{
		enabled = true;
		m_evaluateTime = true;
		// A golden request blends from 0.01 instead, so at 0.5 the step becomes 0.00875 s.
		Time.fixedDeltaTime = Mathf.Lerp (0.01f, 0.0075f, m_timeStepValue);
	
		AdaptSniperSpeed ();
	}

	private void ResetTimeStep()
	{
		Time.fixedDeltaTime = 0.01666667f;
		if (Sniper.Instance)
		{
			Sniper.Instance.FreeLookSpeed = 6;
		}
	}

	private void AdaptSniperSpeed()
	{
		if (Sniper.Instance)
		{			
			m_playerSpeed = Sniper.Instance.FreeLookSpeed;
			// The speed is 6 + 13 × m_timeStepValue, so 0.5 gives 12.5; ResetTimeStep sets it back
			// to 6.
			m_playerSpeed = Mathf.Lerp(6, 19, m_timeStepValue);
			Sniper.Instance.FreeLookSpeed = m_playerSpeed;
		}
	}

	/// <summary>
	/// Each iteration adds one entry to every per-slot list. m_ragGuns stores the doll's own
	/// Hlpr_Root node and m_ragGunBones stores that node's parent, both looked up once here.
	/// </summary>
	private void SpawnDolls()
	{	
		m_dolls.Clear ();
		
		if (ragDollPrefab)
		{
			for (int i=0;i<maxActiveDoll;i++)
			{
				m_currentDoll = UnityEngine.Object.Instantiate(ragDollPrefab, transform.position, transform.rotation) as GameObject;
				m_currentDoll.transform.parent = transform;
				m_dolls.Add (m_currentDoll);
				m_inUse.Add(false);
				m_models.Add(null);
				
				m_controllers.Add(null);

				m_guns.Add(null);
				m_gunBones.Add(null);
				
				m_ragGuns.Add (FindNode("Hlpr_Root", m_currentDoll.transform));
				m_ragGunBones.Add(FindNode("Hlpr_Root",m_currentDoll.transform).parent);
				m_ragGunWastes.Add(null);

				RagDollManager manager = m_currentDoll.GetComponent<RagDollManager>();
				if (manager != null)
				{
					manager.Initialize();
					manager.velocity.SetSwaper(this, i);
				}

				m_dollManagers.Add(manager);
			}
		}
	}

	/// <summary>
	/// Pre-creates one dead-model holder and three each of skinned and plain renderers per expected
	/// NPC, so 10 NPCs give 10, 30 and 30 objects.
	/// </summary>
	private void PoolGo()
	{
		m_emptyGoMRs.Clear ();
		m_emptyGos.Clear ();
		m_emptyGoSMRs.Clear ();

		int count = NPCCount (); 

		for (int i=0;i<count;i++)
		{
			EmptyObject(false);
			for (int j=0;j<3;j++)
			{
				EmptySMR(false);
				EmptyMR(false);
			}
		}
	}

	/// <summary>
	/// With recycle false this always creates a new holder. With recycle true it returns the first
	/// pooled holder that is inactive and parented here, or creates and registers a new one. In
	/// multiplayer, new holders get a RagDollSinker, which later parents them back here so they
	/// qualify again.
	/// </summary>
	private GameObject EmptyObject(bool recycle)
	{
		GameObject g = null;
		int count = m_emptyGos.Count;

		if (recycle && m_emptyGos != null && count > 0)
		{
			for (int i=0;i<count;i++)
			{		
				if (m_emptyGos[i] && m_emptyGos[i].activeInHierarchy == false && m_emptyGos[i].transform.parent && m_emptyGos[i].transform.parent == transform)
				{
					g = m_emptyGos[i];
					break;
				}
			}
		}

		if (g == null)
		{
			g = new GameObject("static_dead_model");
			g.SetActive(false);	
			g.isStatic = true;
			g.transform.parent = transform;
			m_emptyGos.Add(g);

			if (MultiplayerManager.Instance != null)
			{
				RagDollSinker sinker = g.AddComponent<RagDollSinker>();
				sinker.SetSwaper(this);
			}
		}

		return g;
	}

	/// <summary>
	/// Uses the same search-or-create rule as EmptyObject, for skinned renderers.
	/// </summary>
	private SkinnedMeshRenderer EmptySMR(bool recycle)
	{
		SkinnedMeshRenderer g = null;
		int count = m_emptyGoSMRs.Count;
		
		if (recycle && m_emptyGoSMRs != null && count > 0)
		{
			for (int i=0;i<count;i++)
			{		
				if (m_emptyGoSMRs[i] && m_emptyGoSMRs[i].gameObject.activeInHierarchy == false && m_emptyGoSMRs[i].transform.parent && m_emptyGoSMRs[i].transform.parent == transform)
				{
					g = m_emptyGoSMRs[i];
					break;
				}
			}
		}
		
		if (g == null)
		{
			GameObject h = new GameObject("smr_object");
			g = h.AddComponent<SkinnedMeshRenderer>();		
			g.gameObject.SetActive(false);
			g.transform.parent = transform;
			m_emptyGoSMRs.Add(g);
		}

		return g;
	}

	private MeshRenderer EmptyMR(bool recycle)
	{
		MeshRenderer g = null;
		int count = m_emptyGoMRs.Count;
		
		if (recycle && m_emptyGoMRs != null && count > 0)
		{
			for (int i=0;i<count;i++)
			{		
				if (m_emptyGoMRs[i] && m_emptyGoMRs[i].gameObject.activeInHierarchy == false && m_emptyGoMRs[i].transform.parent && m_emptyGoMRs[i].transform.parent == transform)
				{
					g = m_emptyGoMRs[i];
					break;
				}
			}
		}
		
		if (g == null)
		{
			// The MeshFilter added here is where BakeMesh later assigns the baked mesh.
			GameObject h = new GameObject("mr_object");
			MeshFilter f = h.AddComponent<MeshFilter>();
			f.mesh = null;
			g = h.AddComponent<MeshRenderer>();		
			g.gameObject.isStatic = true;
			g.gameObject.SetActive(false);
			g.transform.parent = transform;
			m_emptyGoMRs.Add(g);
		}
		
		return g;
	}

	/// <summary>
	/// Returns true when no slot is in use, which includes the case of no slots at all; setting i
	/// to the count ends the loop at the first busy slot.
	/// </summary>
	private bool AllSleeping()
	{
		bool output = true;

		for (int i=0,count = m_inUse.Count;i<count;i++)
		{
			if (m_inUse[i])
			{
				output = false;
				i = m_inUse.Count;
			}
		}

		return output;
	}

	public void RequestDoll(GameObject model, RagdollController controller, Animator anim, Vector3 dir, float force, bool golden)
	{
		RagDollRequest request = new RagDollRequest ();
		request.model = model;
		request.controller = controller;
		request.animator = anim;
		request.dir = dir;
		request.force = force;
		request.golden = golden;
		// The due time is now plus 0 to 0.1 s, so several requests made in one frame are released
		// at slightly different times.
		request.timer = Time.time + Random.Range(0, 0.1f);

		requests.Add (request);
		enabled = true;
	}

	/// <summary>
	/// Requests that are not yet due stay in the list for a later frame. After each RemoveAt, count
	/// is refreshed so the loop stays within the shrinking list.
	/// </summary>
	private void LateUpdate()
	{
		if (requests != null && requests.Count > 0)
		{
			for (int i=0,count=requests.Count; i<count; i++)
			{
				if (Time.time > requests[i].timer)
				{
					ReleaseDoll (requests[i].model, requests[i].controller, requests[i].animator, requests[i].dir, requests[i].force, requests[i].golden);
					requests.RemoveAt (i);
					count = requests.Count;
					i--; // pray that we don't need this later.
					if (i < 0)
					{
						i = 0;
					}
				}
			}
		}
	}

	/// <summary>
	/// Does nothing unless the model and animator exist and fewer than maxActiveDoll slots are
	/// active. The force is scaled first, so 100 at m_timeStepValue 0.5 becomes 50. PlaceBones uses
	/// RagDollDef placement only if both definitions are found, and m_ragDefIn is looked up only
	/// when a controller is given.
	/// </summary>
	private void ReleaseDoll(GameObject model, RagdollController controller, Animator anim, Vector3 dir, float force, bool golden)
	{
		m_ragDefIn = null;
		m_ragDefOut = null;

		force *= m_timeStepValue; 
		if (model && anim && m_activeCount < maxActiveDoll)
		{
			if (m_dolls != null && m_dolls.Count > 0)
			{				
				if (controller)
				{
					m_ragDefIn = model.GetComponentInChildren<RagDollDef>();
				}

				if (m_allowTimeStepChange)
				{										
					m_allowTimeStepChange = true;
					enabled = true;
					ChangeTimeStep();					
					m_evaluateTime = true;
				}
				
				if (golden)
				{
					SetGodlenBulletTime();
				}
								
				m_activeCount ++;
				for (int i=0,count = m_inUse.Count;i<count;i++)
				{
					if (m_inUse[i] == false)
					{
						m_currentDollIndex = i;
						m_inUse[i] = true;
						m_currentDoll = m_dolls[i];
						m_models[i] = model;
						i = count + 10;
					}
				}

				// The animator stays off while the pose is read and the meshes are copied, and it
				// is switched back on at the end.
				anim.enabled = false;

				Vector3 pos = model.transform.position;
				pos.y += m_yOffset;
				model.transform.position = pos;
				m_currentDoll.transform.position = model.transform.position;
				m_currentDoll.transform.rotation = model.transform.rotation;
				m_controllers[m_currentDollIndex] = controller;

				if (controller)
				{
					// ReadyForRecycling stays false until BakeMesh sets it for this slot.
					controller.ReadyForRecycling = false;
				}
				m_guns[m_currentDollIndex] = FindNode("Hlpr_Root", model.transform);
				if (m_guns[m_currentDollIndex])
				{
					m_gunBones[m_currentDollIndex] = m_guns[m_currentDollIndex].parent;
				}

				// A copy of the model's Hlpr_Root is placed at the doll's Hlpr_Root with zero
				// local offset, and BakeMesh later moves that copy onto the static holder.
				if (m_guns[m_currentDollIndex] && m_ragGuns[m_currentDollIndex])
				{
					Transform gun = m_guns[m_currentDollIndex];
					GameObject clone = UnityEngine.Object.Instantiate(gun.gameObject, Vector3.zero, Quaternion.identity) as GameObject;
					clone.transform.parent = m_ragGuns[m_currentDollIndex];
					clone.transform.localPosition = Vector3.zero;
					clone.transform.localRotation = Quaternion.identity;
					m_ragGunWastes[m_currentDollIndex] = clone.transform;
				}

				// Both rigs are flattened depth first from their Reference nodes, and PlaceBone
				// matches the bones by name.
				m_anim_Root = FindNode("Reference", model.transform);				
				if (m_anim_Root)
				{
					m_rag_Root = FindNode("Reference", m_currentDoll.transform);
					m_anim_bones.Clear();
					m_rag_bones.Clear ();

					GetHierarchy(m_anim_bones, m_anim_Root);
					GetHierarchy(m_rag_bones, m_rag_Root);
				
					SkinnedMeshRenderer[] temp = model.GetComponentsInChildren<SkinnedMeshRenderer>();
					m_meshes.Clear();
					m_rag_meshes.Clear ();
					for (int i=0;i<temp.Length;i++)
					{
						m_meshes.Add(temp[i]);
						m_rag_meshes.Add(null);
					}

					m_currentDoll.SetActive(true);

					if (m_dollManagers[m_currentDollIndex])
					{
						m_ragDefOut = m_dollManagers[m_currentDollIndex].GetComponentInChildren<RagDollDef>();
					}

					// SwapMeshes depends on m_meshes, m_rag_Root and the bone lists filled above.
					SwapMeshes();
					m_dollManagers[m_currentDollIndex].Reset();

					if (m_dollManagers[m_currentDollIndex])
					{
						m_dollManagers[m_currentDollIndex].ActivateRagDoll(dir, force);
					}

					// In multiplayer, models other than the two named snipers are unspawned;
					// otherwise the model stays in place and all its mesh and skinned renderers
					// are hidden.
					if (MultiplayerManager.Instance != null && model.name != "RedSniper" && model.name != "BlueSniper")
					{
						GameScript.Unspawn(model.name);
					}
					else
					{
						MeshRenderer[] rend = model.GetComponentsInChildren<MeshRenderer>();

						SkinnedMeshRenderer[] skin = model.GetComponentsInChildren<SkinnedMeshRenderer>();
						for (int i=0;i<rend.Length;i++)
						{
							rend[i].enabled = false;
						}
						for (int i=0;i<skin.Length;i++)
						{
							skin[i].enabled = false;
						}
					}
				}
				

				anim.enabled = true;
			}
		}
	}

	/// <summary>
	/// Pre-order traversal: each parent is added before its children, and the children are visited
	/// in index order.
	/// </summary>
	private void GetHierarchy(List<Transform> myList, Transform trans)
	{
		if (trans != null)
		{
			myList.Add(trans);
		}

		for (int i=0,count = trans.childCount; i<count; i++)
		{
			GetHierarchy(myList, trans.GetChild(i)); 
		}
	}

	/// <summary>
	/// Copies the local pose only, so the result matches only where the two bones have matching
	/// parents.
	/// </summary>
	private void SetBone(Transform m_input, Transform m_output)
	{
		m_output.localPosition = m_input.localPosition;
		m_output.localRotation = m_input.localRotation;
	}

	/// <summary>
	/// Linear search by name, where the first match wins; a doll bone with no matching name keeps
	/// its current pose.
	/// </summary>
	private void PlaceBone(Transform trans)
	{
		int count = m_anim_bones.Count;
		string lookFor = trans.name;

		for (int i=0;i<count;i++)
		{
			Transform t = m_anim_bones[i];

			if (lookFor == t.name)
			{
				SetBone(t, trans);
				i = count;
			}		
		}
	}

	private RagDollDef m_ragDefIn;
	private RagDollDef m_ragDefOut;

	private void PlaceBones()
	{
		if (m_ragDefIn && m_ragDefOut) 
        {
			m_ragDefOut.PlaceBones(m_ragDefIn);
		} 
		else 
        {
			for (int i=0,count = m_rag_bones.Count;i<count;i++)
			{
				PlaceBone (m_rag_bones[i]);
			}
		}
	}

	/// <summary>
	/// Walks both rigs in parallel by child index and stops at any node whose child counts differ.
	/// </summary>
	private void SuperDuperPlaceBone(Transform animRig, Transform ragRig)
	{
		if (animRig && ragRig)
		{
			int animCount = animRig.childCount;
			int ragCount = ragRig.childCount;

			if (animCount == ragCount)
			{
				SetBone (animRig, ragRig); 

				for (int i=0,count=animRig.childCount; i<count; i++)
				{
					SuperDuperPlaceBone (animRig.GetChild (i), ragRig.GetChild (i));
				}
			}
		}
	}

	/// <summary>
	/// Copies the root pose, then descends only into a child named Bn_Hips that sits at the same
	/// index in both rigs.
	/// </summary>
	private void SuperDuperPlaceBones(Transform animRig, Transform ragRig)
	{
		if (animRig && ragRig)
		{
			SetBone (animRig, ragRig);

			for (int i=0,count=animRig.childCount; i<count; i++)
			{
				if (animRig.GetChild(i).name == "Bn_Hips" && ragRig.GetChild(i).name == "Bn_Hips")
				{
					SuperDuperPlaceBone (animRig.GetChild (i), ragRig.GetChild (i));
				}
			}
		}
	}

	/// <summary>
	/// Once every slot is free, the physics step returns to the default. The component then
	/// disables itself if no requests are pending, except in the editor with a test group, where it
	/// stays on to watch for Space. Space requests ragdolls for up to five active test models.
	/// </summary>
	private void Update()
	{
		if (m_evaluateTime && AllSleeping())
		{
			ResetTimeStep();
			m_evaluateTime = false;

			if ((! Application.isEditor || ! testGrp) && (requests == null || requests.Count == 0))
			{
				enabled = false;
			}
		}

		if (Application.isEditor)
		{
			if (testGrp)
			{
				if (Input.GetKeyDown(KeyCode.Space))
				{
					int count = 0;
					for (int i=0; i<m_testModels.Count; i++)
					{
						if (m_testModels[i].activeInHierarchy && count < 5)
						{
							count ++;
							RequestDoll(m_testModels[i], m_testModels[i].GetComponent<RagdollController>(), m_testModels[i].GetComponent<Animator>(), new Vector3(0, -100, 50), 1, false);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Depth-first search that checks a node before its children and returns the first match, or
	/// null if none is found; setting i past childCount ends the loop after a hit.
	/// </summary>
	private Transform FindNode(string lookfor, Transform trans)
	{
		Transform result = null;
		if (trans.name == lookfor)
		{
			result = trans;
		}
		else
		{
			for (int i=0,count=trans.childCount; i<count; i++)
			{
				result = FindNode(lookfor, trans.GetChild(i));
				if (result != null)
				{
					i = trans.childCount + 1;
				}
			}
		}

		return result;
	}

	/// <summary>
	/// Frees the slot, then replaces the doll with static copies. Each skinned renderer on the doll
	/// is moved back under this swaper and hidden, baked in its current pose into a new Mesh, and
	/// shown through a pooled MeshRenderer under a holder placed at the world origin.
	/// </summary>
	public void BakeMesh(int index)
	{
		m_activeCount --;
		m_inUse[index] = false;

		SkinnedMeshRenderer[] sm = m_dolls[index].GetComponentsInChildren<SkinnedMeshRenderer>();
		m_rag_meshes.Clear();
		int count = sm.Length;

		for (int i=0;i<count;i++)
		{			
			m_rag_meshes.Add(sm[i]);
			sm[i].transform.parent = transform;
			sm[i].gameObject.SetActive(false);
			sm[i].name = "recycled_smr";
		}

		GameObject go = EmptyObject (true);
		go.name = "static_dead_model";
		go.SetActive (true);
		go.transform.parent = null;
		go.transform.position = Vector3.zero;
		go.transform.rotation = Quaternion.identity;

		for (int i=0;i<m_rag_meshes.Count;i++)
		{
			Mesh bakedMesh = new Mesh();
			m_rag_meshes[i].BakeMesh(bakedMesh);
						
			MeshRenderer mr = EmptyMR(true);
			mr.name = m_rag_meshes[i].name;
			mr.gameObject.SetActive(true);
			MeshFilter mf = mr.GetComponent<MeshFilter>();
			mf.mesh = bakedMesh;
			// The shared materials are assigned here, so reading mr.materials afterwards returns
			// per-renderer instances, and only those instances get a black _RimColor.
			mr.materials = m_rag_meshes[i].sharedMaterials;

			for (int j=0,j_count=mr.materials.Length;j<j_count;j++)
			{
				if (mr.materials[j].HasProperty("_RimColor"))
				{
					mr.materials[j].SetColor("_RimColor", Color.black);
				}
			}

			m_rag_meshes[i].enabled = false;				
			mr.transform.position = Vector3.zero;
			mr.transform.parent = go.transform;
		}
				
		Animator a = m_models[index].GetComponent<Animator>();
		if (a && a.enabled == false)
		{
			a.enabled = true;
		}

		if (m_guns[index] && m_ragGuns[index] && m_gunBones[index] && m_ragGunBones[index])
		{
			// The gun copy made in ReleaseDoll moves onto the static holder, so it stays with the
			// baked body.
			m_ragGunWastes[index].parent = go.transform;
		}

		if (m_controllers[index])
		{
			m_controllers[index].ReadyForRecycling = true;
		}
		m_dollManagers[index].Reset();
	}

	/// <summary>
	/// Each skinned mesh on the model gets a pooled skinned renderer placed beside the doll's
	/// Reference root, with the model's mesh and materials. Its bone array is rebuilt by finding
	/// each source bone's name under the doll's Reference, so the mesh follows the doll's physics
	/// bones. The renderer is stored in the m_rag_meshes slot that ReleaseDoll filled with null.
	/// </summary>
	private void SwapMeshes()
	{
		PlaceBones ();
		
		for (int i=0,count = m_meshes.Count; i<count; i++)
		{
			SkinnedMeshRenderer s = EmptySMR(true);
			GameObject o = s.gameObject;
			o.SetActive(true);
			o.name = m_meshes[i].name;			
		
			o.transform.parent = m_rag_Root.parent;

			s.sharedMesh = m_meshes[i].sharedMesh;
			s.rootBone = FindNode(m_meshes[i].rootBone.name, m_rag_Root);
			s.bones = m_meshes[i].bones;
			s.sharedMesh.boneWeights = m_meshes[i].sharedMesh.boneWeights;
			s.materials = m_meshes[i].materials;		
			s.enabled = true;	

			Transform[] t = new Transform[m_meshes[i].bones.Length]; 

			for (int j=0, j_count = t.Length; j<j_count; j++)
			{
				t[j] = FindNode( s.bones[j].name, m_rag_Root);
			}
			s.bones = t;
			s.sharedMesh.RecalculateBounds();
			m_rag_meshes[i] = s;
		}
	}
}
