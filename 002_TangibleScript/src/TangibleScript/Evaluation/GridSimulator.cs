/*
 * Simulates pieces moving and turning on a rectangular grid of cells. The grid array holds each
 * piece's number in the cell it occupies and 0 for an empty cell, while a list of ObjetTangible
 * carries each piece's heading in degrees. A piece's position is not stored on the piece; it is
 * recovered by scanning the grid. Simulate moves a piece by reading its heading, finding the next
 * cell with calculDevant and rewriting two grid cells, while SimulateTurn only changes the
 * heading.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

using TangibleScript.Movements;
using TangibleScript.Instructions;
using TangibleScript.Configuration;

namespace TangibleScript.Evaluation{
    public class GridSimulator
    {
        /// <summary>
        /// Indexed [row, column], i.e. [y, x], and sized from the configuration's vertical and
        /// horizontal cell counts.
        /// </summary>
        private int[,] grille;
        private List<ObjetTangible> objetTangibles;
        private int largeur;
        private int hauteur;
        public GridSimulator(GridConfiguration grid){
            this.largeur = grid.HorizontalCellCount;
            this.hauteur = grid.VerticalCellCount;
            this.grille = new int[grid.VerticalCellCount, grid.HorizontalCellCount];
            objetTangibles = new List<ObjetTangible>();
            foreach (KeyValuePair<int, TangibleObjectConfiguration> tangibleObject in grid.TangibleObjects){
                int numero = tangibleObject.Key;
                TangibleObjectConfiguration objectConfiguration = tangibleObject.Value;
                // Places each piece in its configured start cell; the list keeps only the piece's
                // number and heading.
                grille[objectConfiguration.PositionY,objectConfiguration.PositionX] = numero;
                ObjetTangible objet = new ObjetTangible(numero,objectConfiguration.Rotation);
                objetTangibles.Add(objet);
            }
        }
        /// <summary>
        /// Scans row by row from (0,0): x advances across a row, then wraps to the next row.
        /// Returns the first matching cell, or (-1,-1) when the number is not on the grid.
        /// </summary>
        public Vector2 getPosition(int objectNumber){
            int x=0,y=0;
            while(y < this.hauteur && grille[y,x] != objectNumber){
                x++;
                if(x >= this.largeur){
                    x = 0;y++;
                }
            }
            if(y < this.hauteur){
                return new Vector2(x,y);
            }
            else{
                return new Vector2(-1,-1);
            }
        }
        /// <summary>
        /// Returns what lies in the cell the piece faces: -1 if that cell is outside the grid, 0 if
        /// it is empty, otherwise the number of the piece there.
        /// </summary>
        public int caseDevant(int number){
            Vector2 position = this.getPosition(number);
            int dir = this.getObjetAt(position).angle;
            Vector2 casedevant = calculDevant(position,dir);
            int x = (int)casedevant.x;
            int y = (int)casedevant.y;
            if(x < 0 || y < 0 || x >= this.largeur || y >= this.hauteur){
                return -1;
            }
            return grille[y,x];
        }
        public ObjetTangible getObjetAt(Vector2 position){
            int x = (int)position.x;
            int y  = (int)position.y;
            // A 0 cell counts as empty, so null is returned without searching the piece list.
            if(grille[y,x] == 0){
                return null;
            }
            else{
                return getObjet(grille[y,x]);
            }
        }
        public ObjetTangible getObjet(int number){
            int i = 0;
            while(i < this.objetTangibles.Count && this.objetTangibles[i].numero != number){
                i++;
            }
            if(i < this.objetTangibles.Count){
                return this.objetTangibles[i];
            }
            else{
                return null;
            }
        }
        /// <summary>
        /// Maps a heading to a one-cell offset: 0 gives +x, 90 gives +y, 180 gives -x and 270 gives
        /// -y. The 45-degree steps combine both, e.g. 135 gives (x-1, y+1). Any other angle leaves
        /// the position unchanged.
        /// </summary>
        public Vector2 calculDevant(Vector2 position, int dir){
            float tx = position.x;
            float ty = position.y;
            switch (dir){
                case 0://droite
                    tx++;
                    break;
                case 45:
                    tx++;
                    ty++;
                    break;
                case 90:
                    ty++;
                    break;
                case 135:
                    tx--;
                    ty++;
                    break;
                case 180://gauche
                    tx--;
                    break;
                case 225:
                    tx--;
                    ty--;
                    break;
                case 270://bas
                    ty--;
                    break;
                case 315:
                    tx++;
                    ty--;
                    break;
            }
            return new Vector2(tx,ty);
        }
        public void SimulateTurn(int number, Movement mvt, int degrees){
            // Integer division turns degrees into 45-degree steps, so 100 gives 2 steps and
            // anything under 45 gives none.
            int loop = degrees/45;
            ObjetTangible tangibleObjet = getObjet(number);
            for(int i=0; i<loop;i++){
                if(mvt == Movement.TurnRight){
                    // Adding 315 mod 360 subtracts 45 while staying non-negative: turning right 90
                    // from 0 goes to 315, then to 270.
                    tangibleObjet.angle = (tangibleObjet.angle+315)%360;
                }
                if(mvt == Movement.TurnLeft){
                    tangibleObjet.angle = (tangibleObjet.angle+45)%360;
                }
            }
        }
        public void Simulate(TangibleInstruction instruction){
            int numero = instruction.ObjectNumber;
            ObjetTangible tangibleObject = getObjet(numero);
            MovementGroup mvtgrp = instruction.MovementGroup;
            Movement action = mvtgrp.Movement;
            int count = mvtgrp.MovementCount;
            // A movement count of 0 still performs one step.
            if(count == 0)
                count = 1;
            for(int i=0; i<count; i++){
                // Every movement except MoveBackward steps along the current heading. Backward
                // uses the opposite heading, e.g. 90 becomes 270.
                int dir = tangibleObject.angle;
                Vector2 positionCaseTangible = getPosition(numero);
                // grille is indexed [row, column], so posY comes first.
                int posX = (int)positionCaseTangible.x;
                int posY = (int)positionCaseTangible.y;
                if(action == Movement.MoveBackward)
                    dir = (tangibleObject.angle+180)%360;
                Vector2 caseArrivee = calculDevant(positionCaseTangible,dir);
                int x = (int)caseArrivee.x;
                int y = (int)caseArrivee.y;
                // A step that would leave the grid or enter another piece's cell is only logged. The
                // piece stays put and any remaining steps are still tried.
                if(y<this.hauteur && x<this.largeur && y>-1 && x>-1 && grille[y,x] == 0){
                    // The old cell is cleared before the new one is written, and the next step
                    // finds the position again from the grid.
                    grille[posY,posX] = 0;
                    grille[y,x] = numero;
                }
                else{
                    UnityEngine.Debug.Log("Erreur obj num"+numero+" y"+posY+", x"+posX+" arrive y"+y+" x"+x+" angle:"+dir);
                }
            }
        }
    }
}
