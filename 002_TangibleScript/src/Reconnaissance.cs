using System;
using System.Collections.Generic;

/// <summary>
/// Finds copies of modele in nuage. gv is rebuilt on every call, so repeated calls on one cloud
/// start fresh.
/// </summary>
public class Reconnaissance
{
	public Forme modele{ get;set; }
	public List<Sommet> nuage{ get;set; }
	private GereVecteur gv;

	public Reconnaissance () {
		nuage = new List<Sommet>();
	}



	public List<Forme> detecter () {
		gv = new GereVecteur ();
		// Throws ArgumentException when the model is missing, the cloud is null or empty, or the
		// cloud has fewer points than the model.
		validationDetectionPossible ();

		determinerLesVecteur ();

		//1 on choisi les points ayant au moin 2 vecteurs de comparaison a leur disposition
		List<Sommet> ret = conserverCompatible (nuage);
		List<Forme> formes = new List<Forme> ();


		//on supprime ceux qui n'on pas leur sommet lies au 2 arete de meme taille (de modele)
		if (ret.Count < modele.getNombreSommet ()) {
			return formes;
		}
		// fragment rewrites each vertex's vectors in gv, so vertices are counted again afterwards.
		filtrerSommetCompatible (ret);
		if(ret.Count < modele.getNombreSommet()){
			ret.Clear();
			return formes;
		}
		ret = conserverCompatible (ret);
		List<Sommet> depart = getDebutForme (ret);
		if (depart.Count == 0) {
			ret.Clear ();

			return formes;
		}

		//on decouvre toutes les formes
		for(int sDepart = 0 ; sDepart < depart.Count ;sDepart+=1){
			Sommet debut = depart [sDepart];

			Noeud racine = new Noeud (null, debut);
			// The depth equals the model's vertex count, so each path has one node per vertex.
			racine.renseigner (gv, modele.getNombreSommet ());



			//on elimine les chemins ne formant pas un polygone finit
			foreach (Noeud sommetfeuille in racine.getFeuille()) {
				sommetfeuille.supprimerFormeNonFinie ();
			}

			//on ne garde que les formes correspondant au modele
			foreach (Noeud sommetfeuille in racine.getFeuille()) {
				Forme f = sommetfeuille.getForme ();
				// Contains only finds the same Forme instance; repeated cycles are dropped by
				// ajouterForme through isCycle. CompareTo needs sides and angles in the model's
				// order from the start vertex.
				if (!formes.Contains (f) && modele.CompareTo (f) == 0) {
					ajouterForme (formes, f);
				}
			}

			//on libere chaque noeud pour eliminer les reference circulaire (fuite de memoire)
			libererArbre (racine);

		}
		//on en a plusieurs et elle ne sont pas symetrique !!
		if (formes.Count > 1) {
			formes = eliminerSymetries (formes);
		}

		return formes;
	}

	private List<Forme> eliminerSymetries(List<Forme> formes) {
		List<Forme> formesCorrectes = new List<Forme> ();
		foreach (Forme forme in formes) {
			if (forme.calculAngleRotation (modele)) {
				formesCorrectes.Add (forme);
			}
		}
		return formesCorrectes;
	}

	private void libererArbre(Noeud racine) {
		while (racine.getFeuille ().Count != 0) {
			foreach (Noeud feuille in racine.getFeuille ()) {
				feuille.liberer ();
			}
		}
	}

	private void ajouterForme(List<Forme> liste, Forme forme) {
		int i = 0;
		bool pasTrouve = true;
		while (i < liste.Count && pasTrouve) {
			if(liste[i].isCycle(forme)) {
				pasTrouve = false;
			}
			i++;
		}
		if(pasTrouve) {
			liste.Add(forme);
		}
	}

	private List<Sommet> getDebutForme(List<Sommet> ret) {
		List<Sommet> depart = new List<Sommet> ();
		for (int i = 0; i< ret.Count; i++) {
			if (modele.estSommetDeRang (gv, ret [i], 0)) {
				depart.Add (ret[i]);
			}
		}
		return depart;
	}

	private void filtrerSommetCompatible(List<Sommet> sommetEnTest) {
		List<Sommet> sommetCorrect = new List<Sommet> ();
		foreach (Sommet sommet in sommetEnTest) {
			if (sommet.fragment (gv, modele)) {
				sommetCorrect.Add (sommet);
			}
		}
		sommetEnTest.Clear ();
		sommetEnTest.AddRange (sommetCorrect);
	}

	private List<Sommet> conserverCompatible (List<Sommet> sommets) {
		List<Sommet> ret = new List<Sommet> ();
		foreach (Sommet s in sommets) {
			if (s.getNombreVecteur (gv) > 1) {
				ret.Add (s);
			}
		}
		return ret;
	}

	/// <summary>
	/// Checks every ordered pair, n*(n-1) in all; 5 points give 20 checks. Each direction of a
	/// matching pair is stored separately.
	/// </summary>
	private void determinerLesVecteur () {
		Vecteur vectorTemp = new Vecteur ();

		int nbVerif = 0, totalPoiteTrouve = 0;
		for (int sDepart = 0; sDepart < nuage.Count; sDepart++) {
			Sommet s1 = nuage [sDepart];
			for (int sArrive = 0; sArrive < nuage.Count; sArrive++) {
				if (sDepart != sArrive) {
					nbVerif++;
					Sommet s2 = nuage [sArrive];
					//on determine le vecteur
					vectorTemp.changerValeur (s1, s2);
					//si la taille correspond au modele on conserve le verteur
					if (modele.porteSegmentDeTaille (vectorTemp.taille)) {
						
						s1.addVecteur (gv, vectorTemp.getInstance ());
						totalPoiteTrouve++;
					}
				}
			}
		}
	}

	private void validationDetectionPossible () {
		if (modele == null) {
			throw new System.ArgumentException("Aucun modele a reconaitre ! detection impossible");		
		}
		if (nuage == null || nuage.Count == 0) {
			throw new System.ArgumentException("Aucun ensemble de point dans lequel rechercher le modele");
		}
		if (nuage.Count < modele.getNombreSommet()) {
			throw new System.ArgumentException("le nuage de point ne possede pas assez de point pour contenir le modele");
		}
	}
}
