/*
 * A 2D point with value equality on exact coordinates and a matching hash. Its vector methods
 * delegate to the GereVecteur passed in, so a point holds no vectors itself.
 */
using System;
using System.Collections.Generic;

[System.Serializable]
public class Sommet
{
	public double x{ get; set; }
	public double y{ get; set; }

	public Sommet () {
	}

	public Sommet (double px, double py) {
		this.x = px;
		this.y = py;
	}

	public List<Vecteur> getVecteur(GereVecteur gv) {
		return gv.getVecteur (this);
	}

	public int getNombreVecteur(GereVecteur gv) {
		return gv.getNombreVecteur (this);
	}

	public void addVecteur(GereVecteur gv, Vecteur vecteur) {
		gv.add (vecteur);
	}

	public List<Sommet> atteindAPartir(GereVecteur gv, Sommet deb) {
		List< Vecteur > atteignable = gv.getVecteur(this);
		List<Sommet> sommets = new List<Sommet> ();

		foreach (Vecteur atte in atteignable) {
			// Sommet has no != operator, so this is reference comparison: a separate object at
			// deb's coordinates is still kept.
			if (atte.fin != deb) {
				sommets.Add (atte.fin);
			}
		}

		return sommets;
	}

	/// <summary>
	/// Keeps only the outgoing vectors that pair, in order, as consecutive model sides; each hit
	/// adds both vectors, so duplicates can occur. With sides {6,10,8}, vectors of 8 then 6 qualify
	/// through the wrap. When nothing pairs, the method returns false and gv is left unchanged.
	/// </summary>
	public bool fragment(GereVecteur gv, Forme modele) {
		List<Vecteur> vecteursSommets = gv.getVecteur (this);
		List<Vecteur> ret = new List<Vecteur> ();

		//comparaison avec chaque vecteurs issu du sommet
		for (int i = 0; i < vecteursSommets.Count; i++) {
			Vecteur comparaison = vecteursSommets [i];
			//comparaison avec tout les autres vecteurs

			for (int j = 0; j < vecteursSommets.Count; j++) {
				if (j != i) {
					Vecteur verif = vecteursSommets [j];
					if (modele.consecutif (comparaison.taille, verif.taille)) {
						ret.Add (comparaison);
						ret.Add (verif);
					}
				}

			}
		}
		if (ret.Count == 0) {
			return false;
		}else{
			// Every vector starting here is removed, and then the paired ones are re-added.
			gv.supprimer (vecteursSommets);
			gv.addAll (ret);
		}
			return true;

	}
		
	public override bool Equals (System.Object obj) {
		if (obj == null) {
			return false;
		}

		var other = obj as Sommet;
		if (other == null) {
			return false;
		} else {
			if (x == other.x && y == other.y) {
				return true;
			} else {
				return false;
			}
		}

	}

	public bool Equals(Sommet som){
		if (som == null) {
			return false;
		} else {
			if (x == som.x && y == som.y) {
				return true;
			} else {
				return false;
			}
		}
	}

	public override int GetHashCode () {
		int prime = 31;
		int result = 1;
		long temp;
		// Folds each coordinate's 64-bit pattern into 32 bits, so equal coordinates give equal
		// hashes.
		temp = BitConverter.DoubleToInt64Bits (this.x);
		result = prime * result + (int) (temp ^ (temp >> 32));
		temp = BitConverter.DoubleToInt64Bits (this.y);
		result = prime * result + (int) (temp ^ (temp >> 32));
		return result;
	}

	public override string ToString () {
		return string.Format ("[Sommet: x={0}, y={1}]",this.x,this.y);
	}

}
