/*
 * Swaps the materials of an interactive object's NPC-layer renderers for highlight versions when
 * InputMgr raises HiliteActiveObjectsAction with true, and back when it is raised with false.
 * Start does this setup only for objects carrying an InterActObject. The three highlight materials
 * are loaded once into static fields shared by every instance.
 */
using UnityEngine;
using System.Collections.Generic;
/// <summary>
/// gets a array of materials for a game object and flips them to an alternate when hiliting
/// </summary>
public class HighLiteActive : MonoBehaviour {
	
	private List<Material> _mats;
	private List<Renderer> _rends;
	private List<Material> _hlMats;
	
	private int _npcLayerNum;
	private int _npcInteriorLayerNum;

	private InterActObject _iao;
	
	
	static Material _npcMat;
	static Material _objMat;
	static Material _buildMat;
	
	private void Start() {
		_iao = GetComponent<InterActObject>();
		
		if (!_npcMat) {
			_npcMat = Resources.Load<Material>("npcsActive");
		}
		if (!_objMat) {
			_objMat = Resources.Load<Material>("catmoufobjects1Active");
		}
		if (!_buildMat) {
			_buildMat = Resources.Load<Material>("catmoufbuildnans1Active");
		}
		
		if (_iao) {
			_rends = new List<Renderer>();
			_mats = new List<Material>();
			_hlMats = new List<Material>();
			
			Renderer[] rendarray = GetComponentsInChildren<Renderer>(true);
			_npcLayerNum = LayerMask.NameToLayer("NPCLayer");
			_npcInteriorLayerNum = LayerMask.NameToLayer("NPCLayerInteriors");
			foreach (Renderer r in rendarray) {
				int l = r.gameObject.layer;
				if (l == _npcLayerNum || l == _npcInteriorLayerNum) {
					_rends.Add(r);
					// r.material returns the renderer's own instance, whose name gains the
					// (Instance) suffix matched below, and _rends, _mats and _hlMats stay parallel
					// by index.
					_mats.Add(r.material);
				}
			}
			
			if (_rends.Count == 0) {
				return;
			}
			for (int i = 0; i < _mats.Count; i++) {
				switch (_mats[i].name) {
				case "npcs (Instance)":
					_hlMats.Add(_npcMat);
					break;
				case "catmoufobjects1 (Instance)":
					_hlMats.Add(_objMat);
					break;
				case "catmoufbuildnans1 (Instance)":
					_hlMats.Add(_buildMat);
					break;
				default:
					// An unrecognised material ends setup without subscribing, so the object is
					// never highlighted.
					return;
				}
			}
			InputMgr.HiliteActiveObjectsAction += HighLightActionHandler;
		}
	}
	
	void SetHighliteRender() {
		for (int i = 0; i < _rends.Count; i++) {
			_rends[i].material = _hlMats[i];
		}
	}
	
	void SetNormalRender() {
		for (int i = 0; i < _rends.Count; i++) {
			_rends[i].material = _mats[i];
		}
	}
	
	void HighLightActionHandler(bool hl) {
		if (hl) {
			SetHighliteRender();
		} else {
			SetNormalRender();
		}
	}
	
	private void OnDestroy() {
		// Removing a handler that was never added leaves the event unchanged, so this has no
		// effect for objects that returned early from Start.
		InputMgr.HiliteActiveObjectsAction -= HighLightActionHandler;
	}
}
