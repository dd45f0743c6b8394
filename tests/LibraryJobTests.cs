/*
 * Exercises the shape-recognition classes, CalibrationManager and the utility types directly,
 * calling them as the screens' code does instead of going through a scene. Private helpers build
 * point lists (Points from flat x, y pairs, Placed to turn and move them, Bent to change a
 * four-foot piece's corners while keeping its sides) and compare results within small tolerances,
 * in any order where order is not part of what is checked. Facts that need the engine first create
 * a TestHost, which points the engine's data paths at a fresh temporary folder; touches, screen
 * size and frames are then driven through the static Engine calls between assertions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EngineStandIn;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The public classes the screens rest on, used as their callers use them (shape
    /// recognition, CalibrationManager, utilities).
    /// </summary>
    public class LibraryJobTests
    {
        // ---------------------------------------------------------------- helpers

        static List<Sommet> Points(params double[] xy)
        {
            var points = new List<Sommet>();
            // Reads the arguments two at a time as x then y, so Points(0, 0, 6, 0) gives (0,0) and
            // (6,0); the count must be even, or xy[i + 1] runs past the end.
            for (int i = 0; i < xy.Length; i += 2)
            {
                points.Add(new Sommet(xy[i], xy[i + 1]));
            }
            return points;
        }

        /// <summary>The points turned by the angle (degrees) about the origin, then moved by (dx, dy).</summary>
        static List<Sommet> Placed(List<Sommet> points, double angle, double dx, double dy)
        {
            // Applies x' = x cos r − y sin r, y' = x sin r + y cos r, then adds the shift; (1, 0)
            // at 90 degrees with no shift becomes (0, 1). Sides and corners are unchanged, so the
            // result is congruent to its source.
            double r = angle * Math.PI / 180;
            return points.Select(p => new Sommet(p.x * Math.Cos(r) - p.y * Math.Sin(r) + dx, p.x * Math.Sin(r) + p.y * Math.Cos(r) + dy)).ToList();
        }

        /// <summary>
        /// GetHashCode returns the same value for every input, so two values that Equals calls
        /// close can never hash apart, which a tolerance-based Equals could not otherwise promise.
        /// </summary>
        class ToleranceComparer : IEqualityComparer<double>
        {
            public bool Equals(double a, double b) => Math.Abs(a - b) < 1e-6;
            public int GetHashCode(double v) => 0;
        }

        static bool Near(Sommet s, double x, double y) => Math.Abs(s.x - x) < 1e-6 && Math.Abs(s.y - y) < 1e-6;

        static bool Near(Vector3 a, Vector3 b) => (a - b).magnitude < 1e-4f;

        /// <summary>The same points, whatever their order.</summary>
        static void SamePoints(IEnumerable<Sommet> expected, IEnumerable<Sommet> actual)
        {
            // Each expected point claims and removes one near point from a copy of actual, so
            // duplicates must occur equally often in both, and any point left unclaimed fails the
            // last check.
            var left = actual.ToList();
            foreach (Sommet e in expected)
            {
                Sommet match = left.FirstOrDefault(a => Near(a, e.x, e.y));
                Assert.True(match != null, "missing " + e);
                left.Remove(match);
            }
            Assert.Empty(left);
        }

        static double Dist(Sommet a, Sommet b) => Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y));

        /// <summary>
        /// The four-foot piece bent at its corners: vertex 2 turned about vertex 1, vertex 3 put back at its
        /// two side lengths. Every side keeps its length; the corners change.
        /// </summary>
        static List<Sommet> Bent(List<Sommet> p, double angle)
        {
            // Turning the side from vertex 1 to vertex 2 about vertex 1 keeps its length but
            // changes the corner there.
            double r = angle * Math.PI / 180, dx = p[2].x - p[1].x, dy = p[2].y - p[1].y;
            var p2 = new Sommet(p[1].x + dx * Math.Cos(r) - dy * Math.Sin(r), p[1].y + dx * Math.Sin(r) + dy * Math.Cos(r));
            // The new vertex 3 must stay c from the new vertex 2 and d from vertex 0, so it lies
            // where circles of those radii about them meet, their centres e apart; the circles
            // must meet for the square root below to be real.
            double c = Dist(p[2], p[3]), d = Dist(p[3], p[0]), e = Dist(p2, p[0]);
            // a is the distance from the new vertex 2, along the line to vertex 0, to the midpoint
            // of the chord joining the two meeting points, and h is half that chord: with c = 5, d
            // = 5, e = 8, a = (25 − 25 + 64) / 16 = 4 and h = √(25 − 16) = 3.
            double a = (c * c - d * d + e * e) / (2 * e), h = Math.Sqrt(c * c - a * a);
            double mx = p2.x + a * (p[0].x - p2.x) / e, my = p2.y + a * (p[0].y - p2.y) / e;
            // The two meeting points lie h either side of (mx, my), along the anchor line's
            // direction turned a quarter turn.
            var q1 = new Sommet(mx + h * (p[0].y - p2.y) / e, my - h * (p[0].x - p2.x) / e);
            var q2 = new Sommet(mx - h * (p[0].y - p2.y) / e, my + h * (p[0].x - p2.x) / e);
            // Keeping the candidate nearer the old vertex 3 bends the piece slightly rather than
            // folding it over.
            return new List<Sommet> { p[0], p[1], p2, Dist(q1, p[3]) < Dist(q2, p[3]) ? q1 : q2 };
        }

        /// <summary>An uneven four-foot piece (one of the shipped models).</summary>
        static List<Sommet> Piece() => Points(-40, -2, -14, -63, 94, -27, -42, 92);

        // ---------------------------------------------------------------- 17 shape recognition

        [Fact]
        public void Reconnaissance_FindsTheModelTurnedAmongExtraPointsAndRejectsADistortedCopy()
        {
            var modele = new Forme(Piece()) { precision = 1 };
            List<Sommet> copy = Placed(Piece(), 30, 500, 300);
            List<Sommet> distorted = Placed(Bent(Piece(), 15), 0, 1000, 600);
            // The bent copy has the model's tailleCote, so its rejection below can only come from
            // its corners.
            Assert.Equal(new Forme(Piece()).tailleCote, new Forme(distorted).tailleCote, new ToleranceComparer());
            // 4 + 4 + 3 = 11 points: the turned copy, the bent copy and three strays.
            var nuage = copy.Concat(distorted).Concat(Points(200, 800, 250, 820, 900, 100)).ToList();

            List<Forme> found = new Reconnaissance { modele = modele, nuage = nuage }.detecter();

            // Only the turned copy is found; neither the bent copy nor a mix of points from
            // different groups is accepted.
            Forme forme = Assert.Single(found);
            SamePoints(copy, forme.lesSommets);
            Assert.Empty(new Reconnaissance { modele = modele, nuage = distorted.Concat(Points(200, 800)).ToList() }.detecter());
        }

        [Fact]
        public void Reconnaissance_RefusesAMissingModelOrATooSmallCloud()
        {
            var modele = new Forme(Piece());
            // ArgumentException is expected for no modele, a null or unset nuage, and a
            // three-point cloud against a four-point model.
            Assert.Throws<ArgumentException>(() => new Reconnaissance { nuage = Piece() }.detecter());
            Assert.Throws<ArgumentException>(() => new Reconnaissance { modele = modele, nuage = null }.detecter());
            Assert.Throws<ArgumentException>(() => new Reconnaissance { modele = modele }.detecter());
            Assert.Throws<ArgumentException>(() => new Reconnaissance { modele = modele, nuage = Points(0, 0, 10, 10, 20, 0) }.detecter());
        }

        [Fact]
        public void Forme_ComparesSidesAndCornersWithinItsPrecision()
        {
            // A right triangle with sides 6, 10, 8 in vertex order.
            var triangle = new Forme(Points(0, 0, 6, 0, 0, 8));
            // Sides in vertex order are 6, 10 and 8; 10.005 is close enough to count as the side
            // of 10, while 7 is near no side.
            Assert.True(triangle.porteSegmentDeTaille(10.005));
            Assert.False(triangle.porteSegmentDeTaille(7));
            // Order counts: going round, side 8 is followed by side 6, but 6 is followed by 10.
            Assert.True(triangle.consecutif(8, 6));
            Assert.False(triangle.consecutif(6, 8));

            // A turned and moved copy compares as 0; a leg of 8.5, or an added fourth vertex,
            // gives 1.
            Assert.Equal(0, triangle.CompareTo(new Forme(Placed(Points(0, 0, 6, 0, 0, 8), 90, 40, 7))));
            Assert.Equal(1, triangle.CompareTo(new Forme(Points(0, 0, 6, 0, 0, 8.5))));
            Assert.Equal(1, triangle.CompareTo(new Forme(Points(0, 0, 6, 0, 0, 8, -3, 4))));
            Assert.Equal(-1, triangle.CompareTo(null));
            // Same sides, other corners: a square is not a rhombus.
            Assert.Equal(1, new Forme(Points(0, 0, 10, 0, 10, 10, 0, 10)).CompareTo(new Forme(Points(0, 0, 10, 0, 16, 8, 6, 8))));

            // The same closed path read from another vertex is the same cycle; another triangle is not.
            List<Sommet> s = triangle.lesSommets;
            Assert.True(triangle.isCycle(new Forme(new List<Sommet> { s[1], s[2], s[0] })));
            Assert.False(triangle.isCycle(new Forme(Points(0, 0, 6, 0, 0, 9))));
        }

        [Fact]
        public void Forme_MeasuresItsRotationAgainstTheModel()
        {
            var modele = new Forme(Piece());
            var turned = new Forme(Placed(Piece(), 90, 300, 200));
            // rotation is set in degrees, in the same sense as Placed.
            Assert.True(turned.calculAngleRotation(modele));
            Assert.Equal(90, turned.rotation, 6);

            var followed = new Forme(Placed(Piece(), 120, 300, 200));
            // calculMoyenneRotation on a fresh Forme also reaches the full angle; 120 comes back
            // as is, not folded below 90.
            followed.calculMoyenneRotation(modele);
            Assert.Equal(120, followed.rotation, 6);

            var other = new Forme(Points(0, 0, 6, 0, 0, 8));
            // With a shape that does not match, calculAngleRotation returns false and
            // calculMoyenneRotation leaves rotation at 0.
            Assert.False(other.calculAngleRotation(modele));
            other.calculMoyenneRotation(modele);
            Assert.Equal(0, other.rotation);
        }

        [Fact]
        public void Geometry_VectorsPointsAndTheirStore()
        {
            var v = new Vecteur(new Sommet(1, 1), new Sommet(4, 5));
            Assert.Equal(5, v.taille, 9);
            Vecteur unit = new Vecteur(new Sommet(0, 0), new Sommet(10, 0)).getNormalise();
            Assert.Equal(0, unit.produitScalaire(new Vecteur(new Sommet(2, 2), new Sommet(2, 5))), 9);
            // produitScalaire gives the cosine of the angle, 3·7 / (5·7) = 0.6, not the raw
            // product 21.
            Assert.Equal(0.6, v.produitScalaire(new Vecteur(new Sommet(0, 0), new Sommet(7, 0))), 9);
            // add works on displacements: (3, 4) + (−3, −4) has length 0.
            Vecteur sum = v.add(new Vecteur(new Sommet(0, 0), new Sommet(-3, -4)));
            Assert.Equal(0, sum.taille, 9);

            // Points: a turn about their centre, a move, the originals untouched.
            List<Sommet> pair = Points(1, 0, 3, 0);
            // About the pair's centre (2, 0), (1, 0) sits at (−1, 0) and turns 90 degrees to (0,
            // −1), giving (2, −1); the turn has the same sense as Placed.
            List<Sommet> turned = SommetsUtil.opRotation(pair, 90);
            Assert.True(Near(turned[0], 2, -1) && Near(turned[1], 2, 1));
            List<Sommet> moved = SommetsUtil.opTranslation(pair, new Vecteur(new Sommet(0, 0), new Sommet(5, -2)));
            // opTranslation returns new points: (3, 0) moves to (8, −2) while pair[1] keeps (3,
            // 0).
            Assert.True(Near(moved[1], 8, -2) && Near(pair[1], 3, 0));
            Assert.True(Near(SommetsUtil.getCentre(Points(0, 0, 4, 0, 4, 2, 0, 2)), 2, 1));

            // The store finds vectors by a start point with the same coordinates; removal takes one equal vector.
            var gv = new GereVecteur();
            Sommet a = new Sommet(0, 0), b = new Sommet(6, 0), c = new Sommet(0, 8);
            gv.addAll(new List<Vecteur> { new Vecteur(a, b), new Vecteur(a, c), new Vecteur(b, a), new Vecteur(a, b) });
            // Both a-to-b vectors are kept, and a new Sommet at (0, 0) finds the three vectors
            // starting there, so lookup goes by coordinates.
            Assert.Equal(3, new Sommet(0, 0).getNombreVecteur(gv));
            Assert.Equal(new[] { c }, a.atteindAPartir(gv, b).Distinct());
            // Removal by an equal new vector takes away one of the two a-to-b copies; excluding c
            // then leaves exactly the other copy.
            gv.supprimer(new List<Vecteur> { new Vecteur(new Sommet(0, 0), new Sommet(6, 0)) });
            Assert.Equal(2, a.getNombreVecteur(gv));
            Assert.Equal(1, a.atteindAPartir(gv, c).Count);
        }

        [Fact]
        public void Noeud_KeepsOnlyThePathsThatCloseBackToTheRoot()
        {
            Sommet a = new Sommet(0, 0), b = new Sommet(6, 0), c = new Sommet(0, 8), d = new Sommet(-5, -5);
            var gv = new GereVecteur();
            // Each triangle edge is stored both ways, plus a spoke a-d that only leads back to a.
            foreach (var (from, to) in new[] { (a, b), (b, a), (b, c), (c, b), (c, a), (a, c), (a, d), (d, a) })
            {
                gv.add(new Vecteur(from, to));
            }
            var racine = new Noeud(null, a);
            racine.renseigner(gv, 3);
            Assert.Equal(3, racine.getFeuille().Count);   // a-b-c, a-c-b, and a-d that leads nowhere

            // Leaves are fetched once before pruning; the second getFeuille shows the a-d path
            // gone, and getForme lists each path's Sommet objects in walking order.
            foreach (Noeud feuille in racine.getFeuille())
            {
                feuille.supprimerFormeNonFinie();
            }
            List<Forme> formes = racine.getFeuille().Select(f => f.getForme()).ToList();
            Assert.Equal(2, formes.Count);
            Assert.Contains(formes, f => f.lesSommets.SequenceEqual(new[] { a, b, c }));
            Assert.Contains(formes, f => f.lesSommets.SequenceEqual(new[] { a, c, b }));
        }

        [Fact]
        public void Tracking_BindsTouchesToASavedShapeFollowsThemAndDropsItWhenAFootLifts()
        {
            var h = new TestHost("test");
            // The resolution string picks which saved shapes load: none for 640x480, shapes 1 to 3
            // for 1920x1080.
            Assert.Empty(new Tracking("640x480").formeModeles);
            var tracking = new Tracking("1920x1080");
            Assert.Equal(new[] { 1, 2, 3 }, tracking.formeModeles.Select(f => f.numeroObjet).OrderBy(n => n));

            // Shape 1 (feet -27,-20 / 53,-20 / -27,40) at (500, 500).
            Engine.SetTouch(0, new Vector2(473, 480));
            Engine.SetTouch(1, new Vector2(553, 480));
            Engine.SetTouch(2, new Vector2(473, 540));
            Engine.RunFrame();
            tracking.UpdateTouch();
            Forme found = Assert.Single(tracking.formeTrouvees);
            Assert.Equal(1, found.numeroObjet);
            SamePoints(Points(473, 480, 553, 480, 473, 540), found.lesSommets);

            // Moving a foot 10 px keeps the same Forme object, now holding the moved point, so a
            // bound shape is followed rather than found anew; lifting a foot drops it.
            Engine.SetTouch(1, new Vector2(563, 480));
            Engine.RunFrame();
            tracking.UpdateTouch();
            Assert.Same(found, Assert.Single(tracking.formeTrouvees));
            SamePoints(Points(473, 480, 563, 480, 473, 540), found.lesSommets);

            Engine.ReleaseTouch(0);
            Engine.RunFrame();
            tracking.UpdateTouch();
            Assert.Empty(tracking.formeTrouvees);
        }

        // ---------------------------------------------------------------- 18 CalibrationManager

        [Fact]
        public void CalibrationManager_KeepsOneCalibrationPerResolution()
        {
            var h = new TestHost("test");
            string file = Path.Combine(h.StreamingAssets, "calibration.json");
            Assert.Null(CalibrationManager.LoadConfiguration());

            // Saved for the starting 1920x1080 screen, as the load after switching back shows.
            CalibrationManager.SaveConfiguration(new CalibrationConfiguration(100, 130, 30));
            Engine.SetScreen(1024, 768);
            Assert.Null(CalibrationManager.LoadConfiguration());
            CalibrationManager.SaveConfiguration(new CalibrationConfiguration(50, 60, 10));
            // The second save for 1024x768 replaces the first: 55, 65, 10 is read back later.
            CalibrationManager.SaveConfiguration(new CalibrationConfiguration(55, 65, 10));
            Engine.SetScreen(1920, 1080);
            CalibrationConfiguration loaded = CalibrationManager.LoadConfiguration();
            Assert.Equal((100f, 130f, 30f), (loaded.Minimum, loaded.Maximum, loaded.Precision));

            // Deleting the current entry leaves other resolutions' entries; removing the last one
            // deletes the file, and a further delete with no file does not throw.
            CalibrationManager.DeleteCurrentConfiguration();
            Assert.Null(CalibrationManager.LoadConfiguration());
            Engine.SetScreen(1024, 768);
            loaded = CalibrationManager.LoadConfiguration();
            Assert.Equal((55f, 65f, 10f), (loaded.Minimum, loaded.Maximum, loaded.Precision));

            CalibrationManager.DeleteCurrentConfiguration();
            Assert.False(File.Exists(file));
            CalibrationManager.DeleteCurrentConfiguration();

            CalibrationManager.SaveConfiguration(new CalibrationConfiguration(1, 2, 1));
            Engine.SetScreen(800, 600);
            CalibrationManager.SaveConfiguration(new CalibrationConfiguration(3, 4, 1));
            CalibrationManager.DeleteAllConfigurations();
            Assert.False(CalibrationManager.CalibrationFileExists());
            Assert.Null(CalibrationManager.LoadConfiguration());
        }

        // ---------------------------------------------------------------- 19 utilities

        [Fact]
        public void RequestHandlerChain_GivesTheRequestToTheFirstHandlerThatTakesIt()
        {
            var tried = new List<string>();
            // Each handler records its name, so the lists show which were asked and in what order.
            Handler<int> evens = n => { tried.Add("evens"); return n % 2 == 0; };
            Handler<int> small = n => { tried.Add("small"); return n < 10; };
            Handler<int> any = n => { tried.Add("any"); return true; };
            var chain = new RequestHandlerChain<int>(evens, small);

            // 4 stops at evens; 3 passes evens to small; 13 is refused by both and throws.
            chain.Handle(4);
            Assert.Equal(new[] { "evens" }, tried);
            tried.Clear();
            chain.Handle(3);
            Assert.Equal(new[] { "evens", "small" }, tried);
            Assert.Throws<UnhandheldRequestException>(() => chain.Handle(13));

            // AddHandler appends: 13 now reaches any only after evens and small.
            chain.AddHandler(any);
            tried.Clear();
            chain.Handle(13);
            Assert.Equal(new[] { "evens", "small", "any" }, tried);
            Assert.Throws<UnhandheldRequestException>(() => new RequestHandlerChain<int>().Handle(1));
        }

        [Fact]
        public void Combinations_ChooseGivesEverySubsetInIndexOrder()
        {
            // All pairs from four, in index order, each written by joining its digits.
            List<int[]> pairs = new[] { 1, 2, 3, 4 }.Choose(2);
            Assert.Equal(new[] { "12", "13", "14", "23", "24", "34" }, pairs.Select(p => string.Concat(p)));
            // More items than exist gives none; choosing zero gives exactly one.
            Assert.Empty(new[] { 1, 2 }.Choose(3));
            Assert.Single(new[] { 1, 2 }.Choose(0));
        }

        [Fact]
        public void MultiKeyDictionary_ReadingAFirstKeyAddsItsTableButAskingBothKeysAddsNothing()
        {
            var table = new MultiKeyDictionary<string, int, string>();
            // A two-key query on a missing key adds nothing, so "a" is still absent.
            Assert.False(table.ContainsKey("a", 1));
            Assert.False(table.ContainsKey("a"));
            table["a"][1] = "one";
            Assert.True(table.ContainsKey("a", 1));
            Assert.False(table.ContainsKey("a", 2));
            Assert.Equal("one", table["a"][1]);
            // Reading table["b"] adds an empty inner table, so Count, counting first keys, is 2.
            Assert.Empty(table["b"]);
            Assert.Equal(2, table.Count);
        }

        [Fact]
        public void MathUtil_AnglesSignsAndTurns()
        {
            // Degrees, positive counterclockwise; a half turn gives 180, not −180.
            Assert.Equal(90f, MathUtil.SignedAngle(Vector2.right, new Vector2(0, 1)), 3);
            Assert.Equal(-90f, MathUtil.SignedAngle(Vector2.right, new Vector2(0, -1)), 3);
            Assert.Equal(180f, MathUtil.SignedAngle(Vector2.right, new Vector2(-1, 0)), 3);
            // The short way across 0/360: 350 to 10 is +20, back is −20.
            Assert.Equal(20f, MathUtil.SignedDeltaAngle(350, 10), 3);
            Assert.Equal(-20f, MathUtil.SignedDeltaAngle(10, 350), 3);

            Assert.Equal(new Vector3(1, -1, 0), MathUtil.Sign(new Vector3(3, -0.5f, 0.000001f)));
            Assert.True(MathUtil.Approximately(new Vector3(1, 2, 3), new Vector3(1.000001f, 2, 3)));
            Assert.False(MathUtil.Approximately(new Vector3(1, 2, 3), new Vector3(1.001f, 2, 3)));
            // (2,1) is (1,0) from (1,1); a 90-degree turn about z makes that (0,1), so (1,2).
            Assert.True(Near(new Vector3(1, 2, 0), MathUtil.RotateAroundPoint(new Vector3(2, 1, 0), new Vector3(1, 1, 0), Quaternion.Euler(0, 0, 90))));
            Assert.Equal(180, MathUtil.RadianToDegree(Math.PI), 9);
            Assert.Equal(Math.PI / 2, MathUtil.DegreeToRadian(90), 9);
        }

        [Fact]
        public void Square_CentreRotationsAndItsFourVertices()
        {
            // A square turned 10 degrees, centred on (5, 5), its vertices 10 px from the centre.
            var vertices = new[] { 10.0, 100, 190, 280 }.Select(a => new Vector2(5 + 10 * (float)Math.Cos(a * Math.PI / 180), 5 + 10 * (float)Math.Sin(a * Math.PI / 180))).ToList();
            var square = new Square(vertices);
            Assert.True((square.Center - new Vector2(5, 5)).magnitude < 1e-4f);
            // 55 and 145 lie 45 degrees past the vertex directions 10 and 100; 90 is 35 from each,
            // and 55 is expected.
            Assert.Equal(55, square.GetClosestRotation(90));
            Assert.Equal(145, square.GetClosestRotation(180));
            // −150 is 20 degrees from the vertex at 190 (−170) and 70 from the one at 280 (−80).
            Assert.True((square.GetVertexClosestToRotation(-150) - vertices[2]).magnitude < 1e-4f);

            var diamond = new Square(new[] { new Vector2(0, 1), new Vector2(-1, 0), new Vector2(1, 0), new Vector2(0, -1) });
            Assert.Equal(45f, diamond.RightMostRotation);
            // Assert.Throws<Exception> requires exactly Exception, not a subclass.
            Assert.Throws<Exception>(() => new Square(vertices.Take(3).ToList()));
        }

        [Fact]
        public void GameObjectExtensions_BoundsOfEveryRendererUnderTheObject()
        {
            var h = new TestHost("test");
            var parent = new GameObject("parent");
            parent.AddComponent<SpriteRenderer>();
            var child = new GameObject("child");
            child.transform.parent = parent.transform;
            child.transform.position = new Vector3(3, 0, 0);
            child.transform.localScale = new Vector3(2, 2, 1);
            child.AddComponent<SpriteRenderer>();

            // These fit a renderer one unit across per object, scaled by its transform: parent
            // −0.5 to 0.5, child 2 to 4, so 4.5 wide, 2 high and centred at x = 1.75.
            Assert.Equal(4.5f, parent.Width(), 4);
            Assert.Equal(2f, parent.Height(), 4);
            Assert.Equal(new Vector3(1.75f, 0, 0), parent.Bounds().center);
            Assert.Equal(0f, new GameObject("bare").Width());
        }

        [Fact]
        public void VisualDebug_DrawsLinesThatLastOneStep()
        {
            var h = new TestHost("test");
            // A side-2 square about (1, 2) has corners (0,1), (2,1), (2,3), (0,3); each line joins
            // two of them.
            VisualDebug.DrawSquare(new Vector3(1, 2, 0), 2, Color.red);
            List<LineRenderer> lines = Engine.AllObjects.Select(o => o.GetComponent<LineRenderer>()).Where(l => l != null).ToList();
            Assert.Equal(4, lines.Count);
            var corners = new[] { new Vector3(0, 1, 0), new Vector3(2, 1, 0), new Vector3(2, 3, 0), new Vector3(0, 3, 0) };
            foreach (LineRenderer line in lines)
            {
                Assert.Equal(Color.red, line.material.color);
                Assert.Contains(corners, c => Near(c, line.GetPosition(0)));
                Assert.Contains(corners, c => Near(c, line.GetPosition(1)));
                Assert.Equal(2f, (line.GetPosition(0) - line.GetPosition(1)).magnitude, 4);
            }
            // Two frames later the lines are gone, so the count below sees only the cross.
            Engine.RunFrames(2);
            Assert.DoesNotContain(Engine.AllObjects, o => o.GetComponent<LineRenderer>() != null);

            VisualDebug.DrawCross(Vector3.zero, new Color(0, 0, 1), 2, 0.02f, 45);
            var ends = Engine.AllObjects.Select(o => o.GetComponent<LineRenderer>()).Where(l => l != null).Select(l => l.GetPosition(1)).ToList();
            // Each arm ends 1 from the centre (√0.5 · √2 = 1), on the diagonals.
            float d = (float)Math.Sqrt(0.5);
            Assert.Equal(4, ends.Count);
            foreach (var end in new[] { new Vector3(d, d), new Vector3(-d, -d), new Vector3(d, -d), new Vector3(-d, d) })
            {
                Assert.Contains(ends, e => Near(e, end));
            }
        }

        [Fact]
        public void Shaker_ShakesAlongXOnlyForItsDurationThenPutsTheObjectBack()
        {
            var h = new TestHost("test");
            var cell = new GameObject("cell");
            cell.transform.position = new Vector3(2, 3, 1);
            var shaker = cell.AddComponent<Shaker>();
            shaker.Duration = 0.5f;
            shaker.Magnitude = 0.3f;
            shaker.Shake();
            var seen = new List<Vector3>();
            // At the 50 frames a second the Rotate fact assumes, 20 frames are 0.4 s, within the
            // 0.5 s duration; 10 more reach 0.6 s, past it.
            for (int i = 0; i < 20; i++)
            {
                Engine.RunFrame();
                seen.Add(cell.transform.position);
            }
            Assert.All(seen, p => Assert.True(p.y == 3 && p.z == 1 && Math.Abs(p.x - 2) <= 0.3f, p.ToString()));
            Assert.Contains(seen, p => p.x != 2);
            Engine.RunFrames(10);
            Assert.Equal(new Vector3(2, 3, 1), cell.transform.position);
        }

        [Fact]
        public void Rotate_TurnsAboutTheVerticalAxisAtAHundredDegreesASecond()
        {
            var h = new TestHost("test");
            var logo = new GameObject("logo");
            logo.transform.eulerAngles = new Vector3(0, 0, 30);
            logo.AddComponent<Rotate>();
            Engine.RunFrames(50);   // one second
            // Directions are compared instead of Euler angles, since one orientation has several
            // Euler forms.
            Vector3 forward = logo.transform.rotation * Vector3.forward;
            Vector3 expected = Quaternion.Euler(0, 100, 30) * Vector3.forward;
            Vector3 up = logo.transform.rotation * Vector3.up;
            Assert.True(Near(forward, expected) && Near(up, Quaternion.Euler(0, 100, 30) * Vector3.up), forward + " " + up);
        }

        [Fact]
        public void PathRendererScript_JoinsPointsWithOneLineEachAndReusesARetracedSegment()
        {
            var h = new TestHost("test");
            var piece = new GameObject("piece");
            var path = piece.AddComponent<PathRendererScript>();
            path.LineColor = Color.red;
            path.SetWidthAndSize(0.1f, 1);

            path.AddPoint(new Vector3(0, 0, 0));
            Assert.Empty(GameObject.FindGameObjectsWithTag("LineContainer"));
            path.AddPoint(new Vector3(1, 0, 0));
            // Returning to the first point retraces the segment, so one line serves both
            // directions.
            path.AddPoint(new Vector3(0, 0, 0));

            GameObject[] connectors = GameObject.FindGameObjectsWithTag("PathConnector");
            Assert.Equal(2, connectors.Length);
            Assert.Contains(connectors, c => Near(c.transform.position, new Vector3(0, 0, -0.35f)));
            Assert.Contains(connectors, c => Near(c.transform.position, new Vector3(1, 0, -0.35f)));
            Assert.All(connectors, c => Assert.Equal(Color.red, c.GetComponent<SpriteRenderer>().color));
            LineRenderer line = Assert.Single(GameObject.FindGameObjectsWithTag("LineContainer")).GetComponent<LineRenderer>();
            // The line lies at z −0.3, with the connectors 0.05 further along −z.
            Assert.True(Near(line.GetPosition(0), new Vector3(0, 0, -0.3f)) && Near(line.GetPosition(1), new Vector3(1, 0, -0.3f)));
            Assert.Equal((Color.red, 0.1f), (line.startColor, line.startWidth));
        }
    }
}
