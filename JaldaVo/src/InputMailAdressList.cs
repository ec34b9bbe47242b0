/*
 * Splits typed mail-address text into adjacent InputMailAdress segments, each recording its start
 * position, so an edit position can be mapped back to an address and the text can be rewritten in
 * normalized form. UpdateMailAdressList rebuilds the list in ascending position order, and the
 * lookups by position, by index or for the first invalid entry walk that list and return null when
 * nothing matches. During a rebuild the old list is read once, to keep an already valid address
 * after the edit point as its own segment. GetNormalizedAddressString joins the segments, ending
 * each valid one with "; \n".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static System.Net.WebRequestMethods;

namespace JaldaVo
{
   internal class InputMailAdressList
   {
      /// <summary>
      /// Segments in ascending start order; each starts where the previous one ends, so together
      /// they cover the whole input.
      /// </summary>
      List<InputMailAdress> _lstInputMailAdresses;
      string _sBaseInput = "";
      /// <summary>
      /// Characters that end an address; trailing runs of them stay inside the segment before them.
      /// </summary>
      char[] _acSeparators = new char[] { ';', ' ', ',', '\r', '\n', };

      public InputMailAdressList()
      {
         _lstInputMailAdresses = new List<InputMailAdress>();
      }

      public int Count()
      {
         return _lstInputMailAdresses.Count;
      }

      /// <summary>
      /// return the InputMailAddress containing the curPos
      /// </summary>
      /// <param name="nEditPos"></param>
      /// <returns></returns>
      public InputMailAdress GetMailAdrFromPos(int nEditPos)
      {
         InputMailAdress contact = null;
         foreach (InputMailAdress inpMailAdr in _lstInputMailAdresses)
         {
            // Half-open range; because segments keep their trailing separators, a position on a
            // separator maps to the address before it.
            if (nEditPos >= inpMailAdr._nFromPos && 
                nEditPos < (inpMailAdr._nFromPos + inpMailAdr._sMailAdress.Length))
            {
               contact = inpMailAdr;
               break;
            }
         }
         return contact;
      }

      public InputMailAdress GetNextAdrFromPos(int nEditPos)
      {
         InputMailAdress contact = null;
         foreach (InputMailAdress inpMailAdr in _lstInputMailAdresses)
         {
            // Relies on ascending order: the first segment starting at or after the position wins,
            // including one starting exactly there.
            if (nEditPos <= inpMailAdr._nFromPos )
            {
               contact = inpMailAdr;
               break;
            }
         }
         return contact;
      }

      /// <summary>
      /// return the first invalid InputMailAddress
      /// </summary>
      /// <returns></returns>
      public InputMailAdress GetFirstInvalidAdr()
      {
         InputMailAdress contact = null;
         foreach (InputMailAdress inpMailAdr in _lstInputMailAdresses)
         {
            if (!inpMailAdr._bIsValid)
            {
               contact = inpMailAdr;
               break;
            }
         }
         return contact;
      }

      public InputMailAdress GetAdressAt(int nIndex)
      {
         InputMailAdress contactAtIndex = null;
         // Negative or too large indexes give null instead of throwing.
         if (nIndex > -1 && nIndex < Count())
         {
            contactAtIndex = _lstInputMailAdresses[nIndex];
         }
         return contactAtIndex;
      }
      /// <summary>
      /// rebuild the mail address list from sAllAdresses
      /// </summary>
      /// <param name="sAllAdresses"></param>
      /// <param name="nEditPos"></param>
      public void UpdateMailAdressList(string sAllAdresses, int nEditPos)
      {
         _sBaseInput = sAllAdresses;
         int nStartPos = 0;
         int nEndPos = _sBaseInput.Length;
         int nPosAt = -1;
         int nPosNextMail = -1;
         // Must run before the Clear below, since it reads the previous list.
         InputMailAdress iNex = GetNextAdrFromPos(nEditPos);
         if (iNex != null && iNex._bIsValid)
         {
            // Searching from up to five characters before the old start lets the address be found
            // again after small edits ahead of it; if not found, nPosNextMail stays -1 and is
            // ignored.
            nPosNextMail = sAllAdresses.IndexOf(iNex._sMailAdress, Math.Min(Math.Max(iNex._nFromPos - 5, 0), sAllAdresses.Length)); //include possible separator
         }
         string sActMailAdr = sAllAdresses;
         _lstInputMailAdresses.Clear();

         if(sAllAdresses.Length < 1)
         {
            return;
         }
         do
         {
            // An '@' at index 0 is treated as no address, since the checks below need nPosAt > 0.
            nPosAt = sAllAdresses.IndexOf('@', nStartPos);
            // If the remembered address begins before the next '@', everything from nStartPos up
            // to it becomes one segment.
            if (nPosAt > 0 && nPosNextMail > -1 &&
               nPosNextMail < nPosAt && nPosNextMail > nStartPos)
            {
               bool bFoundSep = false;
               int i = nPosNextMail - 1;
               for(; i > nStartPos; i--)
               {
                  if(sAllAdresses.IndexOfAny(_acSeparators, i, 1) != i)
                  {
                     break;
                  }
                  bFoundSep = true;
               }
               // bFoundSep is set only when the character just before the remembered address is a
               // separator.
               if (bFoundSep && i >= nStartPos)
               {
                  // -2 marks the segment as already cut and skips the '@' branch below.
                  nPosAt = -2;//area of one mail address
                  int sLen = nPosNextMail - nStartPos;
                  sActMailAdr = sAllAdresses.Substring(nStartPos, sLen);
               }
            }
            if (nPosAt > 0)
            { 
               //lie at an address
              nEndPos = sAllAdresses.IndexOfAny(_acSeparators, nPosAt);
              // IndexOfAny returns -1 when no separator follows, so the rest of the text is taken.
              if (nEndPos > nPosAt )
              {
                  //additional separators behind the end
                  int sLen = 0;
                  for(int i = nEndPos + 1; i < sAllAdresses.Length; i++)
                  {
                     if (sAllAdresses.IndexOfAny(_acSeparators, i, 1) != i)
                     {
                        break;
                     }
                     nEndPos++;
                  }
                  nEndPos++; //after last char
                  sLen = nEndPos - nStartPos;
                  sActMailAdr = sAllAdresses.Substring(nStartPos, sLen);
               }
               else
               {
                  sActMailAdr = sAllAdresses.Substring(nStartPos);
               }
            }
            else if( nPosAt != -2)
            {
               //area of one mail address
               sActMailAdr = sAllAdresses.Substring(nStartPos);
            }
            // The next start is fixed here, before the newline split below moves nStartPos.
            nEndPos = nStartPos + sActMailAdr.Length;
            // A zero-length segment would leave nStartPos unchanged and loop forever.
            if(sActMailAdr.Length == 0)
            {
               break;
            }
            if(nPosAt > 0)
            {
               //string contain \n before
               int nPosN = sActMailAdr.IndexOf('\n');
               int nPosAtAdd = sActMailAdr.IndexOf('@');
               // For "x\ny@z", the text up to and including the newline becomes its own entry
               // "x\n", followed by "y@z".
               if (nPosN > -1 && nPosAtAdd > 0 && nPosN < nPosAtAdd)
               {
                  string sActMailAdrN = sActMailAdr.Substring(0, nPosN + 1);
                  InputMailAdress inpMailAdrN = new InputMailAdress(nStartPos, sActMailAdrN);
                  _lstInputMailAdresses.Add(inpMailAdrN);
                  sActMailAdr = sActMailAdr.Substring(sActMailAdrN.Length);
                  nStartPos += sActMailAdrN.Length;
               }
            }
            InputMailAdress inpMailAdr = new InputMailAdress(nStartPos, sActMailAdr);
            _lstInputMailAdresses.Add(inpMailAdr);
            nStartPos = nEndPos;

         } while (nStartPos < sAllAdresses.Length);
      }

      public string GetNormalizedAddressString()
      {
         string mailAdrString = "";
         foreach(InputMailAdress inpMailAd in _lstInputMailAdresses)
         {
            string sMailAdr = inpMailAd._sMailAdress;
            // Invalid segments are kept verbatim, with no separator added.
            if (inpMailAd._bIsValid)
            {
               sMailAdr = TrimEndChar(sMailAdr, _acSeparators);
               sMailAdr += "; \n";
            }
            mailAdrString += sMailAdr;
         }
         return mailAdrString;
      }

      public string TrimEndChar(string sMailAdr, char[] c)
      {
         if (String.IsNullOrEmpty(sMailAdr))
            return sMailAdr;

         int endPos = sMailAdr.Length;
         for (int i = sMailAdr.Length - 1; i > -1; i--)
         {
            // IndexOfAny on the one-character substring returns 0 only when that character is in
            // c.
            if (sMailAdr.Substring(i, 1).IndexOfAny(c) != 0)
               break;
            endPos = i;
         }
         return sMailAdr.Substring(0, endPos);
      }
   }
}
