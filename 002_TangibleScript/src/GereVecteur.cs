/*
 * Keeps every registered vector in one list and answers queries by start vertex with a full scan.
 * Matching uses Sommet.Equals, so separate vertex objects with equal coordinates share their
 * vectors.
 */
using System;
using System.Collections.Generic;

public class GereVecteur
{
	private List<Vecteur> vecteurs;

	public GereVecteur () {
		this.vecteurs = new List<Vecteur> ();
	}

	public List<Vecteur> getVecteur(Sommet debut) {
		List<Vecteur> liste = new List<Vecteur> ();
		foreach(Vecteur v in vecteurs) {
			if(v.debut.Equals(debut)) {
				liste.Add(v);
			}
		}
		return liste;
	}

	public int getNombreVecteur(Sommet debut) {
		return getVecteur(debut).Count;
	}

	public void add(Vecteur vecteur) {
		vecteurs.Add(vecteur);
	}

	public void addAll (List<Vecteur> liste) {
		foreach (Vecteur v in liste) {
			add (v);
		}
	}

	public void supprimer (List<Vecteur> liste) {
		foreach (Vecteur v in liste) {
			vecteurs.Remove (v);
		}
	}
}
