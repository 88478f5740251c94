/*
 * Gives this object's MeshRenderer material the assigned shader and the TextMesh colour; color
 * reads and writes that material colour.
 */
using UnityEngine;

public class ShaderWithZ : MonoBehaviour {
	
	public Color color{
		
		get {return this.GetComponent<MeshRenderer>().material.color; }
		set{ this.GetComponent<MeshRenderer>().material.color = value; }
		
	}
	
	public Shader myshader; 
	
	void Awake() {
		GetComponent<MeshRenderer>().material.shader = myshader;

		GetComponent<MeshRenderer>().material.color = GetComponent<TextMesh>().color;
	}

}
