/*
 * Tints the placement grid under the arrow's active child white when canput is true and red
 * otherwise. Both branches collect this object's direct children and pick a Grid transform. They
 * then color that grid and those of its direct children that carry an exSprite.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AssistArrow : MonoBehaviour
{
	public void ColorChange(bool canput)
	{
		List<Transform> children = new List<Transform>();
		List<Transform> tintTargets = new List<Transform>();
		Transform grid = null;
		if (canput) {
			IEnumerator childEnumerator = base.transform.GetEnumerator();
			try {
				while (childEnumerator.MoveNext()) {
					Transform child = (Transform)childEnumerator.Current;
					children.Add(child);
				}
			} finally {
				IDisposable disposable;
				if ((disposable = (childEnumerator as IDisposable)) != null) {
					disposable.Dispose();
				}
			}
			// grid is overwritten for every active child, so the last active child decides. If
			// that child has no Grid, the result is null even when an earlier active child had
			// one, and no sprite is tinted.
			for (int i = 0; i < children.Count; i++) {
				if (children[i].gameObject.activeSelf) {
					grid = children[i].FindChild("Grid");
				}
			}
			// Only the grid's direct children are added; deeper descendants keep their color.
			if (grid != null) {
				tintTargets.Add(grid);
				IEnumerator gridEnumerator = grid.GetEnumerator();
				try {
					while (gridEnumerator.MoveNext()) {
						Transform gridChild = (Transform)gridEnumerator.Current;
						tintTargets.Add(gridChild);
					}
				} finally {
					IDisposable disposable;
					if ((disposable = (gridEnumerator as IDisposable)) != null) {
						disposable.Dispose();
					}
				}
			}
			// Transforms without an exSprite are skipped.
			for (int j = 0; j < tintTargets.Count; j++) {
				exSprite exSprite = tintTargets[j].GetComponent<exSprite>();
				if (exSprite != null) {
					exSprite.color = Color.white;
				}
			}
		} else {
			// The same steps as the branch above, differing only in the red color.
			IEnumerator childEnumerator = base.transform.GetEnumerator();
			try {
				while (childEnumerator.MoveNext()) {
					Transform child = (Transform)childEnumerator.Current;
					children.Add(child);
				}
			} finally {
				IDisposable disposable;
				if ((disposable = (childEnumerator as IDisposable)) != null) {
					disposable.Dispose();
				}
			}
			for (int k = 0; k < children.Count; k++) {
				if (children[k].gameObject.activeSelf) {
					grid = children[k].FindChild("Grid");
				}
			}
			if (grid != null) {
				tintTargets.Add(grid);
				IEnumerator gridEnumerator = grid.GetEnumerator();
				try {
					while (gridEnumerator.MoveNext()) {
						Transform gridChild = (Transform)gridEnumerator.Current;
						tintTargets.Add(gridChild);
					}
				} finally {
					IDisposable disposable;
					if ((disposable = (gridEnumerator as IDisposable)) != null) {
						disposable.Dispose();
					}
				}
			}
			for (int l = 0; l < tintTargets.Count; l++) {
				exSprite exSprite = tintTargets[l].GetComponent<exSprite>();
				if (exSprite != null) {
					exSprite.color = Color.red;
				}
			}
		}
	}
}
