/*
 * Builds a search tree of vertex paths. Each node holds a vertex, its parent, its children and a
 * depth rang, where the root is 1. renseigner grows children from the vectors gv holds, and
 * ajouterFils rejects vertices already on the path. After that, leaves that never closed back on
 * the root are pruned upward, and getForme turns each remaining leaf's root-to-leaf path into a
 * Forme.
 */
using System;
using System.Collections.Generic;

public class Noeud
{
	private Noeud pere{get;set;}
	private Sommet debut{get;set;}
	private bool boucle{get;set;}
	private List<Noeud> fils{ get;set; }
	private int rang{ get;set; }

	public Noeud(Noeud parent,Sommet start)
	{
		rang = 1;
		this.debut = start;
		this.pere = parent;
		fils = new List<Noeud> ();
	}

	/// <summary>
	/// Nearest ancestor first, so the last entry is the root's vertex.
	/// </summary>
	public List<Sommet> parente () {
		List<Sommet> ancetres = new List<Sommet> ();
		if (pere != null) {
			ancetres.Add (pere.debut);
			foreach (Sommet ancetre in pere.parente ()) {
				ancetres.Add (ancetre);
			}
		}
		return ancetres;
	}

	public void ajouterFils(Noeud noeud) {

		List<Sommet> parents = parente();
		// Reaching the root's vertex closes the path, which sets boucle; that vertex is then
		// refused as a child, since it is an ancestor.
		if(parents.Count !=0 && parents[parents.Count - 1].Equals(noeud.debut))
		{
			boucle=true;
		}

		if (parents.Count != 0 && !parents.Contains (noeud.debut)) {
			noeud.rang = this.rang + 1;
			fils.Add (noeud);

		}

		if (parents.Count == 0) {
			noeud.rang = this.rang + 1;
			fils.Add (noeud);
		}
	}

	public void liberer() {
		if (pere != null) {
			pere.fils.Remove(this);
			pere = null;
		}
		fils = null;
	}

	public void renseigner(GereVecteur gv, int tailleFillation) {

		if (pere == null) {
			List<Sommet> sommets = debut.atteindAPartir (gv, debut);
			for (int i = 0; i < sommets.Count; i++) {
				ajouterFils (new Noeud (this, sommets [i]));
			} 
		} else {
			List<Sommet> sommets = debut.atteindAPartir (gv, pere.debut);

			for (int i = 0; i < sommets.Count; i++) {
				ajouterFils (new Noeud (this, sommets [i]));
			} 
		}
			
		// With tailleFillation 3, nodes at rang 3 still list candidates: the root vertex sets
		// boucle, and other vertices become rang-4 children that are not expanded and are later
		// pruned.
		if (tailleFillation > rang) {
			for (int j = 0; j < fils.Count; j++) {
				fils [j].renseigner (gv, tailleFillation);
			}
		}
	}

	public List<Noeud> getFeuille () {

		List<Noeud> feuilles = new List<Noeud> ();
		foreach (Noeud noeud in fils) {
			if (noeud.fils.Count == 0) {
				feuilles.Add (noeud);
			} else {
				foreach(Noeud nd in noeud.getFeuille()) {
					feuilles.Add (nd);
				}
			}
		}

		return feuilles;
	}

	public void supprimerFormeNonFinie() {
		//pas racine
		if (pere != null) {
			// Pruning climbs through supprimerFils until it reaches a node with other children, a
			// closed node, or the root.
			if(fils.Count == 0 && !boucle) {
				pere.supprimerFils(this);
			}
		}
	}

	public Forme getForme() {
		if(fils.Count != 0 && !boucle) {
			return null;
		}else{
			List<Sommet> liste = this.parente();
			liste.Reverse ();
			liste.Add (debut);

			return new Forme (liste);
		}
	}

	public override string ToString () {
		return string.Format ("[Noeud: debut={0}, nb fils={1}]",this.debut.ToString() ,this.fils.Count);
	}

	private void supprimerFils(Noeud noeud) {
		
		fils.Remove (noeud);
		supprimerFormeNonFinie ();
	}

}
