/*
 * Serializable level description: a deck of cards with symbols, messages made of symbol lists, an
 * enemy string, an end dialogue string and the player's starting HP.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Data
{
   [System.Serializable]
   public class CardData
   {
      public string Symbol;
      public string AltSymbol;
      public string ResultSymbol;

      public CardData(string symbol, string altSymbol = "", string resultSymbol = "")
      {
         Symbol = symbol;
         // An alternative symbol equal to the main one is stored as empty, so CardData("A", "A")
         // and CardData("A") compare equal.
         AltSymbol = symbol == altSymbol ? "" : altSymbol;
         ResultSymbol = resultSymbol;
      }

      public CardData Clone()
      {
         return new CardData(Symbol, AltSymbol, ResultSymbol);
      }

      public bool Equals(CardData other)
      {
         return other.Symbol == Symbol && other.AltSymbol == AltSymbol && other.ResultSymbol == ResultSymbol;
      }
   }

   [System.Serializable]
   public class LevelData
   {
      public List<Message> Messages = new();
      public List<CardData> Deck = new();

      public string EndDialogue;

      public string Enemy;

      public int PlayerHp;
   }

   [System.Serializable]
   public class Message
   {
      public List<string> Symbols = new();
   }
}
