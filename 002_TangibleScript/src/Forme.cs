/*
 * Builds a closed polygon from ordered vertices: side i runs from vertex i to the next vertex, and
 * the last side returns to vertex 0. The sides give the sizes in tailleCote and the angle at each
 * vertex in angles. These arrays are computed only in the constructor and in repositionner.
 * Matching queries compare sizes within precision. Rotation methods compare side directions with a
 * reference shape and store degrees in rotation.
 */
using System;
using System.Collections.Generic;

public class Forme : System.IComparable {

	//Etat de la forme
	public List<Sommet> lesSommets{ get; set; }
	public List<Vecteur> lesVecteurs{ get; set; }
	public double[] tailleCote;
	public double[] angles;
	public double precision{ get; set;  }
	public double rotation{ get; set; }
	public int numeroObjet{get;set; }

	//Fonctions
	public Forme(List<Sommet> sommets){
		precision = 0.01f;
		// The list is stored, not copied, so the in-place Reverse in repositionner also reorders
		// the caller's list.
		lesSommets = sommets;

		//initilaisations à venir
		lesVecteurs = new List<Vecteur> ();

		//calcul du reste en base sur le debut
		determinerVecteurs ();
		determinerTailles ();
		determinerAngles ();
	}

	public int getNombreSommet() {
		return lesSommets.Count;
	}

	/// <summary>
	/// Scans until a side is within precision of taille; porte turns false on a hit, so its
	/// negation reports the match. With tailleCote {6,10,8}, 10.005 matches at i = 1.
	/// </summary>
	public bool porteSegmentDeTaille (double taille ) {
		bool porte = true;
		int i = 0;

		while (i < tailleCote.Length && porte) {
			if ( Math.Abs( tailleCote[i] - taille) <= precision) {
				porte = false;
			} else {
				i++;
			}
		}

		return ! porte;
	}

	/// <summary>
	/// Checks the vectors gv holds from sommet against the two sides meeting at vertex rang: side
	/// rang-1, which wraps to the last side for rang 0, and side rang. It is true once two vectors
	/// each match either size, and a vector matching both counts once. With {6,10,8} and rang 0,
	/// sizes 8 and 6 are sought.
	/// </summary>
	public bool estSommetDeRang(GereVecteur gv,Sommet sommet,int rang) {

		List<Vecteur> vecteurs = sommet.getVecteur (gv);
		double taille1 = 0;
		double taille2 = tailleCote [rang];

		if (rang == 0) {
			taille1 = tailleCote [tailleCote.Length - 1];
		} else {
			taille1 = tailleCote [rang - 1];
		}

		int i = 0;
		int nbEgal = 0;
		while (i < vecteurs.Count && nbEgal < 2) {
			double ecart1 = Math.Abs ( vecteurs [i].taille - taille1);
			double ecart2 = Math.Abs ( vecteurs [i].taille - taille2);

			if ( ecart1 <= precision || ecart2 <= precision) {
				nbEgal++;
			}
			i++;
		}

		return nbEgal >= 2;
	}

	/// <summary>
	/// Removes each of the other's vectors once from a copy. With equal counts, an empty remainder
	/// means both lists hold the same vectors under Vecteur's Equals, whatever their order, so the
	/// same polygon listed from another start vertex matches.
	/// </summary>
	public bool isCycle(Forme autre) {

		if (lesVecteurs.Count != autre.lesVecteurs.Count) {
			return false;
		}

		List<Vecteur> liste = new List<Vecteur> (lesVecteurs);
		foreach(Vecteur vect in autre.lesVecteurs){
			liste.Remove (vect);
		}

		return liste.Count == 0;
	}

	/// <summary>
	/// Only the first side within precision of tailleA is tried, then the side after it, wrapping
	/// to side 0. With {6,10,8}, (8,6) is true through the wrap, while (6,8) is false because 10
	/// follows 6.
	/// </summary>
	public bool consecutif(double tailleA,double tailleB){
		bool trouve = false;
		int i = 0;
		while(i < tailleCote.Length && !trouve) {
			if(Math.Abs(tailleA - tailleCote[i]) <= precision){
				trouve = true;
			}else{
				i++;
			}
		}

		if(!trouve){
			return false;
		}

		double limiteB = 0;
		if (i + 1 == tailleCote.Length) {
			limiteB = tailleCote [0];
		} else {
			limiteB = tailleCote [i + 1];
		}

		return Math.Abs (tailleB - limiteB) <= precision;

	}

	/// <summary>
	/// Acts only when the side counts match and the side-0 sizes differ by less than the
	/// reference's precision. It pairs the first largest side with the reference side at the same
	/// index. If opRotation rejects the current order, the vertices are reversed first. rotation
	/// then comes from the angle between the paired sides.
	/// </summary>
	public void calculMoyenneRotation (Forme referentiel) {
		if(lesVecteurs.Count != referentiel.lesVecteurs.Count){
			return;
		}


		double differenceTaille = lesVecteurs[0].taille - referentiel.lesVecteurs[0].taille;
		if (differenceTaille < 0) {
			differenceTaille = -differenceTaille;
		}

		if (differenceTaille < referentiel.precision) {



		//determine le plus long vecteur
		double maxTaille = 0;
		int indexMax = -1;
			for (int i = 0; i < lesVecteurs.Count; i++) {
				Vecteur vect = lesVecteurs [i];
				if (vect.taille > maxTaille) {
					maxTaille = vect.taille;
					indexMax = i;
				}

			}
		Vecteur sMax = lesVecteurs[indexMax];
		Vecteur sref = referentiel.lesVecteurs[indexMax];

			if (!opRotation (referentiel)) {
				double differenceAngle = Math.Atan2 (sMax.getY (), sMax.getX ()) - Math.Atan2 (sref.getY (), sref.getX ());
				// Atan2 differences lie between -360 and 360 degrees, so adding 360 and taking %
				// 360 lands in [0, 360); -90 becomes 270.
				rotation = (MathUtil.RadianToDegree (differenceAngle) + 360) % 360;

				repositionner ();
				// Re-fetched because repositionner replaced lesVecteurs, so the old sMax belongs
				// to the discarded list.
				sMax = lesVecteurs [indexMax];
			}
		double differenceAngle2 = Math.Atan2 (sMax.getY (), sMax.getX ()) - Math.Atan2 (sref.getY (), sref.getX ());
		rotation = (MathUtil.RadianToDegree (differenceAngle2) + 360) % 360;


		//debugage
		if (!debug) {
			string referentielAffiche = "";
			string sommetsAffiche = "";
			for (int i = 0; i < lesSommets.Count; i++) {
				sommetsAffiche +="(" +lesSommets [i].x+","+lesSommets[i].y+") / ";
				referentielAffiche +="("+ referentiel.lesSommets [i].x+","+referentiel.lesSommets[i].y+") / ";
			}
			UnityEngine.Debug.Log ("Les sommets = "+ sommetsAffiche+" \n\r referentiel = "+referentielAffiche+"\n\r  angle = "+rotation );
		}

			}

	}

	private void repositionner() {
		//on retourne sur la mauvaise forme pour prendre la bonne
		lesSommets.Reverse ();

		//on reset les angles
		lesVecteurs = new List<Vecteur> ();

		//on reonstruit
		determinerVecteurs ();
		determinerTailles ();
		determinerAngles ();
	}


	/// <summary>
	/// True only when every side's rotation against the reference is within 45 degrees of side 0's
	/// rotation, measured the shorter way round the circle.
	/// </summary>
	private bool opRotation(Forme referentiel) {
		//cacul de l'angle de difference pour le premier vecteur
		Vecteur sref = referentiel.lesVecteurs[0];
		Vecteur sPremier = lesVecteurs[0];
		double differenceAngle = Math.Atan2 (sPremier.getY (), sPremier.getX ()) - Math.Atan2 (sref.getY (), sref.getX ());
		double angle = (MathUtil.RadianToDegree (differenceAngle) + 360) % 360;

		bool pasAssezRotationne = true;
		for (int i = 1; i < lesVecteurs.Count; i++) {
			//verification avec chaque vecteur que cette rotation respecte + ou - 45°
			Vecteur sCourant = lesVecteurs[i];
			Vecteur srefCourant = referentiel.lesVecteurs[i];
			double differenceAngle2 = Math.Atan2 (sCourant.getY (), sCourant.getX ()) - Math.Atan2 (srefCourant.getY (), srefCourant.getX ());
			double angle2 = (MathUtil.RadianToDegree (differenceAngle2) + 360) % 360;

			// Maps the gap into [-180, 180). For example, angle 350 with angle2 10 gives (880 %
			// 360) - 180 = -20, which is within 45.
			if (Math.Abs ((angle - angle2 + 540) % 360 - 180) > 45) {
				pasAssezRotationne = false;
			}
		}

		return pasAssezRotationne;
	}
		

	/// <summary>
	/// Side 0's rotation against the reference, in 0 to 360 degrees, is accepted unless it exceeds
	/// a later side's rotation by more than 15 degrees across 0/360. rotation is set only on success. A copy
	/// turned 90 degrees gives 90 on every side.
	/// </summary>
	public bool calculAngleRotation (Forme referentiel) {
		if(lesVecteurs.Count != referentiel.lesVecteurs.Count){
			return false;
		}
		Vecteur s1 = lesVecteurs[0];
		Vecteur s2 = referentiel.lesVecteurs[0];
		double differenceAngle = Math.Atan2 (s1.getY(), s1.getX()) - Math.Atan2 (s2.getY(), s2.getX ());
		differenceAngle = (MathUtil.RadianToDegree (differenceAngle) + 360) % 360;
		int i = 1;
		bool correct = true;
		while (i < lesVecteurs.Count && correct) {
			s1 = lesVecteurs[i];
			s2 = referentiel.lesVecteurs[i];
			double differenceAngle2 = Math.Atan2 (s1.getY (), s1.getX ()) - Math.Atan2 (s2.getY (), s2.getX ());
			differenceAngle2 = (MathUtil.RadianToDegree (differenceAngle2) + 360) % 360;

			// Worked numbers: 90 against 90 gives 0, and 10 against 30 gives (520 % 360) - 180 =
			// -20, which passes.
			if( (differenceAngle - differenceAngle2 + 540) % 360 - 180 > 15){
				correct = false;
			}
			i++;
		}
		if (correct) {
			rotation = differenceAngle;
		}

		return correct;
	}

	/// <summary>
	/// Counts the sides whose sum with the model's side at the same index has a size within
	/// precision. It is true when some sides count but not all: with three sides, one or two hits
	/// give true, and zero or three give false.
	/// </summary>
	public bool isSymetrieDe (Forme modele) {
		int iVrNull = 0;
		for (var i = 0; i < lesVecteurs.Count; i++) {
			if (lesVecteurs [i].add (modele.lesVecteurs [i]).taille <= precision) {
				iVrNull++;
			}
		}
		return (iVrNull != 0 && !(iVrNull == lesVecteurs.Count));
	}



	public override string ToString () {
		return string.Format ("[Forme: lesSommets={0}, rotation={1}]",lesSommets , rotation);
	}

	/// <summary>
	/// A null or non-Forme argument gives -1. Otherwise the vertex-count difference decides first,
	/// then sides and angles are compared index by index until the first mismatch. With a positive
	/// precision, each pair gives 0 or 1 whatever the sign of the gap. A zero result needs both
	/// shapes to start from the same side.
	/// </summary>
	public int CompareTo (System.Object obj) {
		Forme forme = obj as Forme;
		if(forme == null) {
			return -1;
		}else{
			int nbComparaison = forme.lesSommets.Count - lesSommets.Count;

			//comparaison des tailles
			int i = 0;
			while(i < tailleCote.Length && nbComparaison == 0) {
				nbComparaison = -1;
				double diff = forme.tailleCote[i] - tailleCote[i];

				if(diff != 0){
					nbComparaison = 1;
				}
				if (Math.Abs (diff) <= precision) {
					nbComparaison = 0;
				}
				i++;
			}

			//comparaison des angles
			int cpt = 0;
			while(cpt < angles.Length && nbComparaison == 0) {
				nbComparaison = -1;
				double diff = forme.angles[cpt] - angles[cpt];

				if(diff != 0){
					nbComparaison = 1;
				}
				if (Math.Abs (diff) < precision) {
					nbComparaison = 0;
				}
				cpt++;
			}

			return nbComparaison;
		}
	}

	/// <summary>
	/// List&lt;T&gt; overrides neither GetHashCode nor Equals, so this hash and both Equals methods
	/// go by the identity of the vertex list, not its contents.
	/// </summary>
	public override int GetHashCode () {
		int prime = 31;
		int result = 1;
		result = prime * result + ((this.lesSommets == null) ? 0 : this.lesSommets.GetHashCode());
		return result;
	}

	public override bool Equals (System.Object obj) {
		if(obj == null) {
			return false;
		}

		var other = obj as Forme;
		if(other == null) {
			return false;
		}else{
			return this.lesSommets.Equals(other.lesSommets);
		}
	}

	public bool Equals (Forme forme) {
		if(forme == null) {
			return false;
		}else{
			return this.lesSommets.Equals(forme.lesSommets);
		}
	}




	//création des vecteurs à partir des sommets
	private void determinerVecteurs() {
		for (var i = 0; i < lesSommets.Count; i++) {
			Vecteur v;
			if(i+1 < lesSommets.Count){
				v = new Vecteur(lesSommets[i], lesSommets[i+1]);
			}else{
				v = new Vecteur(lesSommets[i], lesSommets[0]);
			}

			lesVecteurs.Add(v);
		}
	}

	//initialition du tableau des taille de cote
	private void determinerTailles() {
		tailleCote = new double[lesVecteurs.Count];

		for (int i = 0; i < lesVecteurs.Count; i++) {
			tailleCote [i] = lesVecteurs [i].taille;
		}
	}

	private void determinerAngles() {
		//en premier angle
		this.angles = new double[lesVecteurs.Count];
		for (int i = 0; i < lesVecteurs.Count; i++) {
			double val = 0;
			//determine l' angle suivant le prod scalaire
			if (i == 0) {

				// angles[i] is the angle at vertex i, between side i-1 (the last side when i is 0)
				// and side i.
				val = lesVecteurs [lesVecteurs.Count - 1].getNormalise ().produitScalaire (lesVecteurs [0]);
			} else {
				
				val = lesVecteurs [i - 1].getNormalise ().produitScalaire (lesVecteurs [i]);

			}
			// Taking the absolute value makes an angle and its supplement give the same entry.
			val = Math.Acos (Math.Abs(val));

			angles [i] = MathUtil.RadianToDegree (val);
		}

	}


	private static bool debug=true;

}
