/*
 * A UI Graphic that draws nothing, clearing its mesh on every rebuild.
 */
using UnityEngine;
using UnityEngine.UI;

public class EmptyGraphic : Graphic {

    protected override void OnPopulateMesh(Mesh m) {
    	m.Clear(false);
    }
}
