using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AssistArrow : MonoBehaviour
{
	/// <summary>
	/// White marks a valid placement and red an invalid one. Only the "Grid" child of the last
	/// active direct child, plus that Grid's direct children, are tinted.
	/// </summary>
	public void ColorChange(bool canput)
	{
		List<Transform> children = new List<Transform>();
		List<Transform> tintTargets = new List<Transform>();
		Transform grid = null;
		if (canput) {
			IEnumerator enumerator = base.transform.GetEnumerator();
			try {
				while (enumerator.MoveNext()) {
					Transform child = (Transform)enumerator.Current;
					children.Add(child);
				}
			} finally {
				IDisposable disposable;
				if ((disposable = (enumerator as IDisposable)) != null) {
					disposable.Dispose();
				}
			}
			// Later active children overwrite earlier ones, so the last active child with a Grid
			// wins. An active child without a Grid resets the result to null.
			for (int i = 0; i < children.Count; i++) {
				if (children[i].gameObject.activeSelf) {
					grid = children[i].FindChild("Grid");
				}
			}
			if (grid != null) {
				tintTargets.Add(grid);
				IEnumerator enumerator2 = grid.GetEnumerator();
				try {
					while (enumerator2.MoveNext()) {
						Transform gridChild = (Transform)enumerator2.Current;
						tintTargets.Add(gridChild);
					}
				} finally {
					IDisposable disposable2;
					if ((disposable2 = (enumerator2 as IDisposable)) != null) {
						disposable2.Dispose();
					}
				}
			}
			for (int j = 0; j < tintTargets.Count; j++) {
				exSprite exSprite = tintTargets[j].GetComponent<exSprite>();
				if (exSprite != null) {
					exSprite.color = Color.white;
				}
			}
		} else {
			IEnumerator enumerator3 = base.transform.GetEnumerator();
			try {
				while (enumerator3.MoveNext()) {
					Transform child = (Transform)enumerator3.Current;
					children.Add(child);
				}
			} finally {
				IDisposable disposable3;
				if ((disposable3 = (enumerator3 as IDisposable)) != null) {
					disposable3.Dispose();
				}
			}
			for (int k = 0; k < children.Count; k++) {
				if (children[k].gameObject.activeSelf) {
					grid = children[k].FindChild("Grid");
				}
			}
			if (grid != null) {
				tintTargets.Add(grid);
				IEnumerator enumerator4 = grid.GetEnumerator();
				try {
					while (enumerator4.MoveNext()) {
						Transform gridChild = (Transform)enumerator4.Current;
						tintTargets.Add(gridChild);
					}
				} finally {
					IDisposable disposable4;
					if ((disposable4 = (enumerator4 as IDisposable)) != null) {
						disposable4.Dispose();
					}
				}
			}
			for (int l = 0; l < tintTargets.Count; l++) {
				exSprite exSprite2 = tintTargets[l].GetComponent<exSprite>();
				if (exSprite2 != null) {
					exSprite2.color = Color.red;
				}
			}
		}
	}
}
