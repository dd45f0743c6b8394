/*
 * Moves and rotates point sets without changing the input list, returning new Sommet objects.
 * Rotation is about the centroid: the points are shifted so the centroid sits at (0,0), turned by
 * angle degrees with the usual cos/sin formula, then shifted back. For example, (1,0) at 90
 * degrees about the origin becomes (0,1).
 */
using System;
using System.Collections.Generic;

public class SommetsUtil
{
	public static List<Sommet> opTranslation (List<Sommet> ensemble, Vecteur vecteur) {
		List<Sommet> nouvelEsemble = new List<Sommet> ();
		foreach (Sommet som in ensemble) {
			double x = som.x + vecteur.getX();
			double y = som.y + vecteur.getY();

			nouvelEsemble.Add (new Sommet(x, y));
		}
		return nouvelEsemble;
	}

	public static List<Sommet> opRotation(List<Sommet> ensemble, double angle){
		Sommet origin = getCentre (ensemble);
		List<Sommet> temp = opTranslation (ensemble, new Vecteur (origin, new Sommet (0, 0)));

		double dRad = MathUtil.DegreeToRadian (angle);
		double cosPhi = Math.Cos (dRad);
		double sinPhi = Math.Sin (dRad);

		foreach (Sommet som in temp) {
			double newX = som.x * cosPhi - som.y * sinPhi;
			double newY = som.y * cosPhi + som.x * sinPhi;

			som.x = newX;
			som.y = newY;
		}
	
		return opTranslation (temp, new Vecteur (new Sommet (0, 0), origin));
	}

	public static Sommet getCentre(List<Sommet> ensemble) {
		double moyenneX = 0, moyenneY = 0;

		foreach (Sommet som in ensemble) {
			moyenneX += som.x;
			moyenneY += som.y;
		}
		// An empty set divides 0 by 0 and yields NaN coordinates.
		moyenneX /= ensemble.Count;
		moyenneY /= ensemble.Count;

		return new Sommet (moyenneX, moyenneY);
	}
}
