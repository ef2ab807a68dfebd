using System;
using UnityEngine;

/// <summary>
/// UsePotion does not take currPociones below zero: with none left it returns false and changes
/// nothing.
/// </summary>
public class Potion : MonoBehaviour
{
    // Cuanta vida te da esta pocion
    public int vida;
    // Cuanta ki te da esta pocion
    public int ki;
    // Cuantas pociones tienes de este tipo
    public int currPociones;
    // Rect de las coordenadas de la imagen
    public Rect imgCoords;
    public String name = String.Empty;
    public int numVeces = 1;// inicialmente pones al máximo si es 1!
    public int maxPociones = 3;// numero maximo de este item
    public int coste = 1000;// no implementado (para tienda)

    /// <summary>
    /// Devuelve True si ha efectuado con exito la accion de usar la pocion.
    /// </summary>
    public bool UsePotion()
    {
        // si quedan pocis
        if (currPociones > 0)
        {
            currPociones--;
            return true;
        }
        return false;
    }
}
