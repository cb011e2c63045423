/*
 * Drives a two-axis gun menu: vertical moves change the gun type row, taken from the serialized
 * type list, and horizontal moves change the model within that type, taken from WeaponManager's
 * list for the type. Both indices wrap around. Rows skip types whose medal gate is locked, and
 * models skip guns above the cached highest tier unless all guns are shown. Swipes change the
 * selection first and then start a FrontEndGunView swap animation, while SelectGun animates
 * through each row and slot on the way to a target. RefreshGun commits a choice by selecting the
 * gun's mission package and raising OnSelectGunCB.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;

namespace WeaponScreen
{
	public class WeaponPicker : MonoBehaviour
	{
		#region sub-class
		[System.Serializable]
		public class GunChoiceEvent : UnityEvent<Gun> { }

		[System.Serializable]
		public struct GunTypeInfo
		{
			public Gun.GunType type;
			public string name;
			
			/// <summary>
			/// Not serialized because OnEnable recomputes it from the medal gates each time the
			/// picker is enabled; types other than Assault and Shotgun are always available.
			/// </summary>
			[System.NonSerialized]
			public bool isAvailable;
		}
		#endregion
		
		#region variables
		[SerializeField]
		private GunTypeInfo[] m_WeaponTypeChoices;
		
		/// <summary>
		/// Static, so blocking input on one picker blocks every picker; BlockInput reads and writes
		/// this same value.
		/// </summary>
		public static bool StaticBlockInput { get; set; }
		public bool BlockInput { get { return StaticBlockInput; } set { StaticBlockInput = value; } }
		public bool debug = false;

		public GunTypeInfo CurrentSelectedGunType { get { return m_CurrentGunType; } }
		public Gun CurrentGun { get { return m_CurrentGun; } }

		private GunTypeInfo m_CurrentGunType;
		/// <summary>
		/// Row index into m_WeaponTypeChoices; m_CurrentGunIndex is the column index into the gun
		/// list for that row's type.
		/// </summary>
		private int m_CurrentGunTypeIndex = 0;
		private int m_CurrentGunIndex = 0;
		private Gun m_CurrentGun;
		
		public GunChoiceEvent OnSelectGunCB;
		
		[SerializeField]
		private float m_WeaponSpawnOffsetDistance = 5;
		
		#endregion
		
		#region standard monobehaviour functions
		private void Awake()
		{
			if(debug)
			{
			}
		}
		
		private void OnEnable()
		{
			// If no choice matches this gun's type, m_CurrentGunType keeps its earlier value.
			Gun equip = FrontEndGunView.Instance.activeGunPrefab;
			for(int i = 0; i < m_WeaponTypeChoices.Length; i++) {
				
				// Start at the player's active gun
				if(m_WeaponTypeChoices[i].type == equip.Type) {
					m_CurrentGunType = m_WeaponTypeChoices[i];
					m_CurrentGunTypeIndex = i;
				}
				
				// Update gun type availability according to local medal level
				switch(m_WeaponTypeChoices[i].type) {
					case (Gun.GunType.Assault):
						m_WeaponTypeChoices[i].isAvailable = !MedalGates.IsLocked(TierDatabase.EMedalGate.Assault);
						break;
					case (Gun.GunType.Shotgun):
						m_WeaponTypeChoices[i].isAvailable = !MedalGates.IsLocked(TierDatabase.EMedalGate.Shotgun);
						break;
					default:
						m_WeaponTypeChoices[i].isAvailable = true;
					break;
				}
			}
			
			// Set this gun model's index to the player's currently equipped gun
			List<Gun> gl = WeaponManager.Instance.GetGunsOfType(m_CurrentGunType.type);
			// Falls back to the first model when the equipped gun is not in the list.
			m_CurrentGunIndex = 0;
			for(int i = 0; i < gl.Count; i++) {
				if(gl[i] == equip) {
					m_CurrentGunIndex = i;
					break;
				}
			}
			
			RefreshGun();
			FrontEndGunView.Instance.Show(m_CurrentGun);
		}
		
		/// <summary>
		/// Commits only when the index is in range for the current type's list and the entry is
		/// non-null; otherwise the current gun, the mission package and listeners keep their
		/// previous state.
		/// </summary>
		private void RefreshGun()
		{
			List<Gun> gl = WeaponManager.Instance.GetGunsOfType(m_CurrentGunType.type);
			if(gl.Count > m_CurrentGunIndex)
			{
				Gun gun = gl[m_CurrentGunIndex];
				if(gun != null)
				{
					m_CurrentGun = gun;
					MissionManager.Instance.SelectMissionPackage(MissionManager.Instance.GetMissionPackageForGun(gun));
					if(OnSelectGunCB != null)
						OnSelectGunCB.Invoke(gun);
				}
			}
		}

		/// <summary>
		/// Leaves m_CurrentGunIndex unchanged when the type's equipped gun is not in its list, so
		/// the previous column carries over.
		/// </summary>
		private void SelectEquippedGunOfType(Gun.GunType type) {
			List<Gun> gl = WeaponManager.Instance.GetGunsOfType(type);
			for(int i = 0; i < gl.Count; i++) {
				if(gl[i] == WeaponManager.Instance.equippedGun(type)) {
					m_CurrentGunIndex = i;
					return;
				}
			}
		}
		
		private void SelectGunType(int index)
		{
			// Loop, if we pass the last weapon type...
			int N = m_WeaponTypeChoices.Length;
			// Wraps one step past either end, e.g. with N=4 an index of -1 becomes 3 and 4 becomes
			// 0.
			index = (index + N) % N;

			// Determine direction we are scrolling into
			int step = index - m_CurrentGunTypeIndex;
				
			// Scroll deeper into the list to the next available gun, if we have selected one that is not available (gated by medals)
			while (!m_WeaponTypeChoices[index].isAvailable && index != m_CurrentGunTypeIndex)
				index = (index + step + N) % N;

			// The search above moves by step modulo N until it finds an available type or returns
			// to the current row; e.g. with N=4 from row 3, index 4 wraps to 0 and step is -3,
			// which is +1 mod 4, so locked rows 0 and 1 are skipped and row 2 is chosen.
			m_CurrentGunTypeIndex = index;
			m_CurrentGunType = m_WeaponTypeChoices[index];
			
			SelectEquippedGunOfType(m_CurrentGunType.type);
			
			RefreshGun();
		}
		
		// SelectGunModel() bounds the user between id 0 and the last unlocked gun of the current selected type.
		public void SelectGunModel(int model)
		{
			List<Gun> gl = WeaponManager.Instance.GetGunsOfType(m_CurrentGunType.type);
			int N = gl.Count;

			// Adding N to the step keeps a negative step non-negative before the modulo.
			int step = model - m_CurrentGunIndex;

			// Tries at most N positions, stopping at the first gun whose tier is within the cached
			// highest tier or when ShowAllGuns is set; e.g. N=5 at column 4 with step 1 goes to 0,
			// then to 1 if gun 0 is above the tier. If none qualifies, the last gun tried stays
			// current.
			for (int i = 0; i < N; i++) {
				m_CurrentGunIndex += (step + N);
				m_CurrentGunIndex %= N;
				m_CurrentGun = gl[m_CurrentGunIndex];
				
				if ((int)m_CurrentGun.Tier <= SniperRemote.Client.RemoteApi.cache.highestTier || SaveData.Instance.ShowAllGuns)
					break;
			}

			RefreshGun();
		}

		public void ScrollVert(int direction) {
			SelectGunType(m_CurrentGunTypeIndex + direction);
		}

		public void ScrollHorz(int direction) {
			SelectGunModel(m_CurrentGunIndex + direction);
		}

		public void OnSwipe(Vector2 dir)
		{
			// Swipes are ignored while input is blocked or the gun view is loading assets.
			if(BlockInput || FrontEndGunView.Instance.LoadingAssets)
			{
				return;
			}
			
			float dx = Vector2.Dot(dir, Vector2.right);
			float dy = Vector2.Dot(dir, Vector2.up);
			
			// The larger component picks the axis and only its sign is kept, so (0.8, -0.3)
			// becomes one step right; ties go to the vertical axis.
			if(Mathf.Abs(dx) > Mathf.Abs(dy))
			{
				dx = (dx > 0) ? 1 : -1;
				ScrollHorz((int)dx);
				// The selection changes before the swap starts, so SwapGuns receives the new gun's
				// name and an offset on the swipe side.
				FrontEndGunView.Instance.StartCoroutine(FrontEndGunView.Instance.SwapGuns(m_CurrentGun.name, dx * m_WeaponSpawnOffsetDistance * Vector3.right));
			}
			else
			{
				dy = (dy > 0) ? 1 : -1;
				ScrollVert((int)dy);
				FrontEndGunView.Instance.StartCoroutine(FrontEndGunView.Instance.SwapGuns(m_CurrentGun.name, dy * m_WeaponSpawnOffsetDistance * Vector3.up));
			}
		}
		
		public void SwipeUp()
		{
			OnSwipe(Vector2.up);
		}
		
		public void SwipeDown()
		{
			OnSwipe(Vector2.down);
		}
		
		public void SwipeLeft()
		{
			OnSwipe(Vector2.left);
		}
		
		public void SwipRight()
		{
			OnSwipe(Vector2.right);
		}

		public void SelectGun(Gun g) {
			StartCoroutine(AnimateScrollToAGun(g));
		}

		public void ScrollToWeaponType(int g)
		{
			// g is compared with the row index and also cast to Gun.GunType below.
			if (g == m_CurrentGunTypeIndex)
				return;

			Gun toShow = WeaponManager.Instance.equippedGun((Gun.GunType)g);
			if (null == toShow) {
				// With no equipped gun of that type, the current model index is reused in the new
				// type's list when it is in range there, else the first model is used.
				List<Gun> typeGuns = WeaponManager.Instance.GetGunsOfType((Gun.GunType)g);
				toShow = typeGuns[m_CurrentGunIndex < typeGuns.Count ? m_CurrentGunIndex : 0];
			}
			
			SelectGun(toShow);
		}

		/// <summary>
		/// Finds the target's row and column, using 0 when either is not found.
		/// </summary>
		private IEnumerator AnimateScrollToAGun(Gun g) {
			
			int type = 0;
			for (int i = 0; i < m_WeaponTypeChoices.Length; i++)
			{
				if (m_WeaponTypeChoices[i].type == g.Type) {
					type = i;
					break;
				}
			}
			
			List<Gun> gl = WeaponManager.Instance.GetGunsOfType(g.Type);
			int gun = 0;
			for (int i = 0; i < gl.Count; i++) {
				if (gl[i] == g) {
					gun = i;
					break;
				}
			}

			// Animate past the vertical menu options
			int r = type - m_CurrentGunTypeIndex;
			// A forward distance over half the rows becomes a move in the other direction; e.g.
			// with 5 rows going from 0 to 4, r=4 becomes -4 and the loop visits only row 4.
			if (r > m_WeaponTypeChoices.Length / 2) {
				r = -r;
			}
			
			if (r != 0) {
				int step = (int)Mathf.Sign(r);
				int N = m_WeaponTypeChoices.Length;
				// The loop stops at the row after the target, so the target row is animated too;
				// each row opens on its equipped gun, with column 0 when the column is out of
				// range.
				for (var i = nmod(m_CurrentGunTypeIndex + step, N); i != nmod(type + step, N); i = nmod(i + step, N)) {
					m_CurrentGunTypeIndex = i;
					m_CurrentGunType = m_WeaponTypeChoices[i];
					SelectEquippedGunOfType(m_CurrentGunType.type);
					List<Gun> typeGuns = WeaponManager.Instance.GetGunsOfType(m_CurrentGunType.type);
					if (m_CurrentGunIndex >= typeGuns.Count)
						m_CurrentGunIndex = 0;
					m_CurrentGun = typeGuns[m_CurrentGunIndex];
					
					// Yielding the enumerator makes this coroutine wait for each swap before
					// moving to the next row.
					yield return FrontEndGunView.Instance.SwapGuns(m_CurrentGun.name, step * m_WeaponSpawnOffsetDistance * Vector3.up);
				}
			}

			// Animate past the horizontal slots
			r = gun - m_CurrentGunIndex;
			if (r > gl.Count/2) {
				r = -r;
			}
			
			if (r != 0) {
				int step = (int)Mathf.Sign(r);
				int N = gl.Count;
				for (var i = nmod(m_CurrentGunIndex + step, N); i != nmod(gun + step, N); i = nmod(i + step, N)) {
					m_CurrentGunIndex = i;
					m_CurrentGun = gl[i];
					yield return FrontEndGunView.Instance.SwapGuns(m_CurrentGun.name, step * m_WeaponSpawnOffsetDistance * Vector3.right);
				}
			}
			
			
			
			// With model equal to the current column the step is 0, so the index stays put, and
			// RefreshGun selects the mission package and raises OnSelectGunCB, which the animation
			// steps did not do.
			SelectGunModel(m_CurrentGunIndex);
			// Yielding a plain value waits one frame before the coroutine ends.
			yield return 1;
		}
		
		/// <summary>
		/// Brings i into [0, mod) by repeated adding or subtracting, e.g. nmod(-1, 5) is 4 and
		/// nmod(7, 5) is 2; the final % then leaves it unchanged.
		/// </summary>
		private int nmod(int i, int mod) {
			while(i < 0) {
				i += mod;
			}
			
			while(i >= mod) {
				i -= mod;
			}

			return i % mod;
		}
		#endregion
	}
}
