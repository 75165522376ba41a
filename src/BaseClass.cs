using UnityEngine;

/// <summary>
/// Base for game components. Each property caches its lookup on first use and looks again whenever
/// the cached value compares equal to null, which in Unity includes destroyed objects.
/// </summary>
public class BaseClass : MonoBehaviour {

	#region GameObject

	GameObject _gc;

	/// <summary>
	/// Returns current component game object.
	/// </summary>
	public GameObject gc {
		get {
			if (_gc == null)
				_gc = gameObject;
			return _gc;
		}
	}
	
	#endregion

	#region Transform

	Transform _tc;

	/// <summary>
	/// Returns current component transform.
	/// </summary>
	public Transform tc {
		get {
			if (_tc == null)
				_tc = transform;
			return _tc;
		}
	}

	#endregion

	#region Sprite Renderer

	SpriteRenderer _sc;

	/// <summary>
	///  Returns current component SpriteRenderer.
	/// </summary>
	public SpriteRenderer sc {
		get {
			if (_sc == null)
				_sc = GetComponent<SpriteRenderer>();
			return _sc;
		}
	}

	#endregion

	#region Text Mesh

	TextMesh _txt;

	/// <summary>
	///	Returns current component instance (TextMesh).
	/// </summary>
	public TextMesh txt {
		get {
			if (_txt == null)
				_txt = GetComponent<TextMesh>();
			return _txt;
		}
	}

	#endregion

	#region MeshRenderer

	Renderer _rc;

	/// <summary>
	/// Returns current component renderer.
	/// </summary>
	public Renderer rc {
		get {
			// The renderer, light, camera, collider, collider2D, rigidbody2D and audio shortcuts
			// used here are the legacy Component properties. The other properties use
			// GetComponent.
			if (_rc == null)
				_rc = renderer;
			return _rc;
		}
	}

	#endregion	

	#region Light

	Light _lc;

	/// <summary>
	/// Returns current component light.
	/// </summary>
	public Light lc {
		get {
			if (_lc == null)
				_lc = light;
			return _lc;
		}
	}

	#endregion

	#region Camera

	Camera _cm;

	/// <summary>
	/// Returns current component camera.
	/// </summary>
	public Camera cm {
		get {
			if (_cm == null)
				_cm = camera;
			return _cm;
		}
	}

	#endregion

	#region Collider

	Collider _cc;

	/// <summary>
	/// Returns current component collider.
	/// </summary>
	public Collider cc {
		get {
			if (_cc == null)
				_cc = collider;
			return _cc;
		}
	}

	#endregion

	#region Collider2D

	Collider2D _cc2d;

	/// <summary>
	/// Returns current component collider2D.
	/// </summary>
	public Collider2D cc2d {
		get {
			if (_cc2d == null)
				_cc2d = collider2D;
			return _cc2d;
		}
	}

	#endregion	

	#region BoxCollider2D

	BoxCollider2D _bcc2d;

	/// <summary>
	/// Returns current component BoxCollider2D.
	/// </summary>
	public BoxCollider2D bcc2d {
		get {
			if (_bcc2d == null)
				_bcc2d = GetComponent<BoxCollider2D>();
			return _bcc2d;
		}
	}

	#endregion

	#region Rigidbody2D

	Rigidbody2D _rb2d;

	/// <summary>
	/// Returns current component rigidbody2D.
	/// </summary>
	public Rigidbody2D rb2d {
		get {
			if (_rb2d == null)
				_rb2d = rigidbody2D;
			return _rb2d;
		}
	}

	#endregion	

	#region Animator

	Animator _anim;

	/// <summary>
	/// Returns current component animator.
	/// </summary>
	public Animator anim {
		get {
			if (_anim == null)
				_anim = GetComponent<Animator>();
			return _anim;
		}
	}

	#endregion

	#region AudioSource

	AudioSource _ac;

	/// <summary>
	/// Returns current component audioSource.
	/// </summary>
	public AudioSource ac {
		get {
			if (_ac == null)
				_ac = audio;
			return _ac;
		}
	}

	#endregion
}
