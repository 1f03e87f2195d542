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
		List<Transform> list = new List<Transform>();
		List<Transform> list2 = new List<Transform>();
		Transform transform = null;
		if (canput) {
			IEnumerator enumerator = base.transform.GetEnumerator();
			try {
				while (enumerator.MoveNext()) {
					Transform transform2 = (Transform)enumerator.Current;
					list.Add(transform2);
				}
			} finally {
				IDisposable disposable;
				if ((disposable = (enumerator as IDisposable)) != null) {
					disposable.Dispose();
				}
			}
			// Later active children overwrite earlier ones, so the last active child with a Grid
			// wins. An active child without a Grid resets the result to null.
			for (int i = 0; i < list.Count; i++) {
				if (list[i].gameObject.activeSelf) {
					transform = list[i].FindChild("Grid");
				}
			}
			if (transform != null) {
				list2.Add(transform);
				IEnumerator enumerator2 = transform.GetEnumerator();
				try {
					while (enumerator2.MoveNext()) {
						Transform transform3 = (Transform)enumerator2.Current;
						list2.Add(transform3);
					}
				} finally {
					IDisposable disposable2;
					if ((disposable2 = (enumerator2 as IDisposable)) != null) {
						disposable2.Dispose();
					}
				}
			}
			for (int j = 0; j < list2.Count; j++) {
				exSprite exSprite = list2[j].GetComponent<exSprite>();
				if (exSprite != null) {
					exSprite.color = Color.white;
				}
			}
		} else {
			IEnumerator enumerator3 = base.transform.GetEnumerator();
			try {
				while (enumerator3.MoveNext()) {
					Transform transform4 = (Transform)enumerator3.Current;
					list.Add(transform4);
				}
			} finally {
				IDisposable disposable3;
				if ((disposable3 = (enumerator3 as IDisposable)) != null) {
					disposable3.Dispose();
				}
			}
			for (int k = 0; k < list.Count; k++) {
				if (list[k].gameObject.activeSelf) {
					transform = list[k].FindChild("Grid");
				}
			}
			if (transform != null) {
				list2.Add(transform);
				IEnumerator enumerator4 = transform.GetEnumerator();
				try {
					while (enumerator4.MoveNext()) {
						Transform transform5 = (Transform)enumerator4.Current;
						list2.Add(transform5);
					}
				} finally {
					IDisposable disposable4;
					if ((disposable4 = (enumerator4 as IDisposable)) != null) {
						disposable4.Dispose();
					}
				}
			}
			for (int l = 0; l < list2.Count; l++) {
				exSprite exSprite2 = list2[l].GetComponent<exSprite>();
				if (exSprite2 != null) {
					exSprite2.color = Color.red;
				}
			}
		}
	}
}
