/*
 * Unity handlers that run detection on a right-triangle model with vertices (0,0), (6,0) and
 * (0,8). LancerTest searches a five-point cloud; TestRepetition hides three randomly rotated and
 * shifted copies among 27 random points and times 1000 detections.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Test : MonoBehaviour {
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	public void OnQuit() {
		Application.Quit ();
	}

	public void LancerTest() {
		Debug.Log ("Ok");
		Forme modele = creerForme ();
		Reconnaissance r = new Reconnaissance {modele = modele, nuage = creerNuage ()};
		List<Forme> formes = r.detecter ();
		Debug.Log ("Nb de forme trouve = "+formes.Count);

	}

	public void TestRepetition() {
		Forme modele = creerForme ();
		List<Sommet> nuage = new List<Sommet> ();
		for (int i = 0; i < 3; i++) {
			// Both arguments are int, so the integer overload is used: the angle is a whole number
			// from 0 to 359, and the coordinates run from -1 to 299.
			double angle = UnityEngine.Random.Range (0, 360);
			int x = UnityEngine.Random.Range (-1, 300);
			int y = UnityEngine.Random.Range (-1, 300);
			Sommet origin = new Sommet (x, y);
			foreach (Sommet som in SommetsUtil.opTranslation (
				SommetsUtil.opRotation (getSommets(), angle),
				new Vecteur (new Sommet (0, 0), origin))) {
				nuage.Add (som);
			}
		}

		for (int i = 0; i < 27; i++) {
			int x = UnityEngine.Random.Range (-1, 300);
			int y = UnityEngine.Random.Range (-1, 300);
			Sommet som = new Sommet (x,y);
			nuage.Add (som);
		}

		Reconnaissance r = new Reconnaissance ();
		r.modele = modele;
		DateTime debut = DateTime.Now;
		for (int i = 0; i < 1000; i++) {
			r.nuage = nuage; 
			List<Forme> formes = r.detecter ();
			Debug.Log ("Nb de forme trouve = "+formes.Count);
		}
		TimeSpan temps = DateTime.Now - debut;


		Debug.Log ("temps execution = "+temps);
	}

	private List<Sommet> getSommets() {
		List<Sommet> lesSommets = new List<Sommet>() ;

		Sommet s1 = new Sommet (0,0);
		Sommet s2 = new Sommet (6,0);
		Sommet s3 = new Sommet (0,8);

		lesSommets.Add(s1);
		lesSommets.Add(s2);
		lesSommets.Add(s3);

		return lesSommets;
	}

	private Forme creerForme() {
		return new Forme (getSommets());
	}

	private List<Sommet> creerNuage() {
		List<Sommet> lesSommets = getSommets();

		// With (6,0), these points form a second triangle whose sides also measure 6, 8 and 10.
		lesSommets.Add(new Sommet (12, 0));
		lesSommets.Add(new Sommet (6, -8));

		return lesSommets;
	}
}
