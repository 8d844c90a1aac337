/*
 * Creates and reads back three kinds of codes over the 29-symbol alphabet code_element: serial
 * numbers carrying a distribution tag, 32-character recharge codes that hide a credit amount
 * inside the MD5 hash of a serial, and licence codes holding an expiry date or permanent marker,
 * an encoded name and a module digit. galdevel_recharge calls galdevel_hacher and codeMontant to
 * splice a four-symbol amount block into the hash at a place set by the iteration count.
 * galdevel_credit finds that place from the first symbol, checks the surrounding hash characters
 * and turns the block back into an amount. generer_CodeLicence and decoder_CodeLicence form a
 * similar encode and decode pair. Every random choice goes through aleatoire and its single shared
 * generator, and each method but aleatoire catches its own exceptions, shows a message box and
 * returns what it holds at that point.
 */
using System;
using System.Windows;

namespace Facture_
{
    public class galdevel_licence
    {
        //3 Structures de données pour la classe Licence
        System.Security.Cryptography.RandomNumberGenerator _aleat = System.Security.Cryptography.RandomNumberGenerator.Create();
        /// <summary>
        /// Each entry has the five-character shape generer_numSerie parses: three characters to
        /// insert, a digit giving a gap length, then one more character.
        /// </summary>
        string[] distribution_type = new string[] { "ZNT3I", "USB4Q", "YDR7F" };
        /// <summary>
        /// The order matters: indices 0 to 9 encode date digits, the index of a symbol marks the
        /// recharge iteration, and consecutive groups of four (A9X0, B8W1, D7V2, E6T5, F3S4, GRIQ,
        /// JPKM) are the amount groups of codeMontant and galdevel_credit. The table holds no U, Y
        /// or Z, which lets those letters act as separators in licence codes.
        /// </summary>
        char[] code_element = new char[] { 'A', '9', 'X', '0', 'B', '8', 'W', '1', 'D', '7', 'V', '2', 'E', '6', 'T', '5', 'F', '3', 'S', '4', 'G', 'R', 'I', 'Q', 'J', 'P', 'K', 'M', 'L' };
        private string code { get; set; }
        private string hashed_code { get; set; }
        private int iteration { get; set; }
        private bool firsttime { get; set; }
        private string user_email { get; set; }
        private string recharge { get; set; }

        // Génère le numéro de série hashé qui sera fourni au client pour le décryptage
        public string galdevel_hacher(string galdevel_numSerie)
        {
            // Returns the MD5 digest as 32 uppercase hex characters: BitConverter yields pairs
            // joined by dashes, and the loop concatenates the 16 pairs. On an exception, such as a
            // null serial, the message box is shown and the empty string comes back, which then
            // makes the Substring calls in galdevel_recharge throw in turn.
            string numSerieHached = "";
            try
            {
                System.Security.Cryptography.MD5 md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
                byte[] encode_numSerie = System.Text.Encoding.Default.GetBytes(galdevel_numSerie);
                byte[] hash_numSerie = md5.ComputeHash(encode_numSerie);
                string fourni = System.BitConverter.ToString(hash_numSerie);
                char[] elementSep = { '-' };
                string[] elementSepares = fourni.Split(elementSep);
                for (int i = 0; i < 16; i++)
                {
                    numSerieHached += elementSepares[i];
                }
            }
            catch (Exception serr)
            {
                MessageBox.Show("Contacter le centre technique de quatetor : " + serr.Message, "Facture+ : Cryptographie", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            return numSerieHached;
        }

        // retourne le montant du crédit recharge (ou nul)
        public int galdevel_credit(string num_recharge, string _thehachNumSerie, int _theiteration)
        {
            // Zero is the result for every rejected code: wrong length, wrong position, mismatched
            // hash characters, repeated or mixed amount characters, or an exception.
            int montant = 0;
            try
            {
                if (num_recharge.Length == 32)
                {
                    // The loop turns the first character into its 1-based index in code_element,
                    // e.g. 'X' gives 3; a character not in the table leaves position at 29. This
                    // matches the code_element[iteration - 1] symbol written by galdevel_recharge.
                    int position = 0;
                    for (int i = 0; i < 29; i++)
                    {
                        ++position;
                        if (num_recharge.Substring(0, 1) == code_element[i].ToString()) { break; }
                    }
                    // Drops the first character, the four amount characters after position and the
                    // last character, leaving 26 characters. The same slice of the expected hash
                    // must match, so _thehachNumSerie has to be the full 32-character output of
                    // galdevel_hacher for the same serial.
                    String codCorr = num_recharge.Substring(1, position) + num_recharge.Substring(position + 5, 31 - (5 + position));
                    String thehachNumSerie = _thehachNumSerie;
                    int iteration = _theiteration;
                    String attendu = thehachNumSerie.Substring(1, position) + thehachNumSerie.Substring(position + 5, 31 - (5 + position));
                    String calcule = "";
                    // Lets the count wrap: after iteration 29 the next accepted code is the one
                    // marked with position 1.
                    if (position == 1 && iteration == 29) { iteration = 0; }
                    // Only the code one step after the caller's stored iteration passes. With
                    // _theiteration 2, only a code starting with code_element[2], 'X', is
                    // accepted, so a code for an earlier iteration is refused.
                    if (position == iteration + 1 && codCorr == attendu)
                    {
                        //Extraction de la chaine à l'iteration [mm.20] [du code de boucle X] indiqué
                        string chaineExtraite;
                        // The amount block sits right after the copied hash prefix, at indices
                        // position+1 to position+4, where galdevel_recharge placed the codeMontant
                        // output.
                        chaineExtraite = num_recharge.Substring(position + 1, 4);
                        string chaine1 = chaineExtraite.Substring(0, 1);
                        string chaine2 = chaineExtraite.Substring(1, 1);
                        string chaine3 = chaineExtraite.Substring(2, 1);
                        string chaine4 = chaineExtraite.Substring(3, 1);
                        // Requiring four different characters, all decoding to one group below,
                        // means only a permutation of a whole group, as codeMontant builds, can
                        // yield an amount.
                        if (chaine1 != chaine2 && chaine1 != chaine3 && chaine1 != chaine4 && chaine2 != chaine3 && chaine2 != chaine4 && chaine3 != chaine4)
                        {
                            char chaine;
                            string chaineztraite = chaineExtraite.ToUpper();
                            for (int i = 0; i < chaineztraite.Length; i++)
                            {
                                chaine = chaineztraite[i];
                                // Decodage
                                if (chaine == 'A' || chaine == '9' || chaine == 'X' || chaine == '0') { calcule = calcule + "A"; }
                                if (chaine == 'B' || chaine == '8' || chaine == 'W' || chaine == '1') { calcule = calcule + "B"; }
                                if (chaine == 'D' || chaine == '7' || chaine == 'V' || chaine == '2') { calcule = calcule + "D"; }
                                if (chaine == 'E' || chaine == '6' || chaine == 'T' || chaine == '5') { calcule = calcule + "E"; }
                                if (chaine == 'F' || chaine == '3' || chaine == 'S' || chaine == '4') { calcule = calcule + "F"; }
                                if (chaine == 'G' || chaine == 'R' || chaine == 'I' || chaine == 'Q') { calcule = calcule + "G"; }
                                if (chaine == 'J' || chaine == 'P' || chaine == 'K' || chaine == 'M') { calcule = calcule + "J"; }
                            }
                            if (calcule.Length == 4)
                            {
                                // For example "9X0A" decodes to "AAAA" and gives 10; the seven
                                // amounts are the ones codeMontant accepts.
                                montant = calcule == "AAAA" ? 10 : calcule == "BBBB" ? 20 : calcule == "DDDD" ? 50 : calcule == "EEEE" ? 100 : calcule == "FFFF" ? 1000 : calcule == "GGGG" ? 200 : calcule == "JJJJ" ? 5000 : 0;
                            }

                        }
                    }
                }
            }
            catch (Exception rerr)
            {
                MessageBox.Show("Contacter le centre technique de quatetor : " + rerr.Message, "Facture+ : Recharge crédit", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            return montant;
        }

        // Generer Numéro de série sécurisé pour un article
        public string generer_numSerie(string _distrib)
        {
            // Builds 32 characters from 28 random table symbols with the tag spliced in. With a
            // tag whose digit is 4 and randomPlace 5, the result is 5 random symbols, the tag's
            // first three characters, 4 random symbols, the tag's fifth character, then the
            // remaining 19 random symbols.
            string _numSerie = "";
            try
            {
                int i;
                for (i = 0; i < 28; i++)
                {
                    int _ca = aleatoire(29);
                    _numSerie = _numSerie + code_element[_ca];
                }
                // randomPlace is 0 to 19, so even with a digit of 9 the sum stays within the 28
                // random symbols and both Substring calls fit.
                int randomPlace = aleatoire(20);
                // A tag shorter than five characters or without a digit in fourth place throws
                // here, and the 28 random symbols are returned without any tag.
                int _distrib_nbr = int.Parse(_distrib.Substring(3, 1));
                _numSerie = _numSerie.Substring(0, randomPlace) + _distrib.Substring(0, 3) + _numSerie.Substring(randomPlace, _distrib_nbr) + _distrib.Substring(4, 1) + _numSerie.Substring(randomPlace + _distrib_nbr, 28 - (randomPlace + _distrib_nbr));
            }
            catch (Exception snerr)
            {
                MessageBox.Show("Contacter le centre technique de quatetor : " + snerr.Message, "Facture+ : Numéro de série", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            return _numSerie;
        }

        /// <summary>
        /// Returns the four symbols of the amount's group in random order, e.g. 10 could give
        /// "X0A9". Any amount other than 10, 20, 50, 100, 200, 1000 or 5000 gives the empty string.
        /// con records the symbols already used, as char codes, so a pick is drawn again until an
        /// unused one comes up; at most one branch runs, so con is filled only once.
        /// </summary>
        public string codeMontant(int _lmnt)
        {
            string _montant = "";
            try
            {
                int[] con = new int[4];
                if (_lmnt == 10)
                {
                    char[] typ = new char[4] { 'A', '9', 'X', '0' };
                    int cat = 0;
                    while (cat < 4)
                    {
                        int val = aleatoire(4);
                        bool existe = false;
                        for (int ind = 0; ind < cat; ind++)
                        { if (typ[val] == con[ind]) { existe = true; break; } }
                        if (existe) { continue; }
                        _montant = _montant + typ[val]; con[cat] = typ[val]; cat++;
                    }
                }
                if (_lmnt == 20)
                {
                    char[] type = new char[4] { 'B', '8', 'W', '1' };
                    int cat1 = 0;
                    while (cat1 < 4)
                    {
                        int val = aleatoire(4);
                        bool existe = false;
                        for (int ind = 0; ind < cat1; ind++)
                        { if (type[val] == con[ind]) { existe = true; break; } }
                        if (existe) { continue; }
                        _montant = _montant + type[val]; con[cat1] = type[val]; cat1++;
                    }
                }
                if (_lmnt == 50)
                {
                    char[] type = new char[4] { 'D', '7', 'V', '2' };
                    int cat1 = 0;
                    while (cat1 < 4)
                    {
                        int val = aleatoire(4);
                        bool existe = false;
                        for (int ind = 0; ind < cat1; ind++)
                        { if (type[val] == con[ind]) { existe = true; break; } }
                        if (existe) { continue; }
                        _montant = _montant + type[val]; con[cat1] = type[val]; cat1++;
                    }
                }
                if (_lmnt == 100)
                {
                    char[] type = new char[4] { 'E', '6', 'T', '5' };
                    int cat1 = 0;
                    while (cat1 < 4)
                    {
                        int val = aleatoire(4);
                        bool existe = false;
                        for (int ind = 0; ind < cat1; ind++)
                        { if (type[val] == con[ind]) { existe = true; break; } }
                        if (existe) { continue; }
                        _montant = _montant + type[val]; con[cat1] = type[val]; cat1++;
                    }
                }
                if (_lmnt == 1000)
                {
                    char[] type = new char[4] { 'F', '3', 'S', '4' };
                    int cat2 = 0;
                    while (cat2 < 4)
                    {
                        int val = aleatoire(4);
                        bool existe = false;
                        for (int ind = 0; ind < cat2; ind++)
                        { if (type[val] == con[ind]) { existe = true; break; } }
                        if (existe) { continue; }
                        _montant = _montant + type[val]; con[cat2] = type[val]; cat2++;
                    }
                }
                if (_lmnt == 200)
                {
                    char[] type = new char[4] { 'G', 'R', 'I', 'Q' };
                    int cat3 = 0;
                    while (cat3 < 4)
                    {
                        int val = aleatoire(4);
                        bool existe = false;
                        for (int ind = 0; ind < cat3; ind++)
                        { if (type[val] == con[ind]) { existe = true; break; } }
                        if (existe) { continue; }
                        _montant = _montant + type[val]; con[cat3] = type[val]; cat3++;
                    }
                }
                if (_lmnt == 5000)
                {
                    char[] type = new char[4] { 'J', 'P', 'K', 'M' };
                    int cat4 = 0;
                    while (cat4 < 4)
                    {
                        int val = aleatoire(4);
                        bool existe = false;
                        for (int ind = 0; ind < cat4; ind++)
                        { if (type[val] == con[ind]) { existe = true; break; } }
                        if (existe) { continue; }
                        _montant = _montant + type[val]; con[cat4] = type[val]; cat4++;
                    }
                }
            }
            catch (Exception merr)
            {
                MessageBox.Show("Contacter le centre technique de quatetor : " + merr.Message, "Facture+ : Cryptage montant", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            return _montant;
        }

        /// <summary>
        /// Builds the recharge code that galdevel_credit reads back: code_element[iteration - 1],
        /// hash characters 1 to iteration, the codeMontant block, hash characters iteration+5 to
        /// 30, then code_element[29 - iteration].
        /// </summary>
        public string galdevel_recharge(string numSerie, int mntRecharge, int iteration)
        {
            string recharge = "";
            try
            {
                // The four steps subtract 29 while the value exceeds 29, so 30 becomes 1 and 59
                // becomes 1. A value of 0 or below is left as it is, and code_element[iteration -
                // 1] then throws.
                iteration = iteration > 29 ? iteration - 29 : iteration;
                iteration = iteration > 29 ? iteration - 29 : iteration;
                iteration = iteration > 29 ? iteration - 29 : iteration;
                iteration = iteration > 29 ? iteration - 29 : iteration;
                string hashed_code = galdevel_hacher(numSerie);
                string codeMontant = this.codeMontant(mntRecharge);
                // With iteration 3: 'X', hash characters 1 to 3, four amount symbols, hash
                // characters 8 to 30 (23 of them), and code_element[26], 'K', for 1+3+4+23+1 = 32.
                // The last Substring needs an iteration of at most 26; a larger one throws and the
                // empty string is returned.
                recharge = code_element[iteration - 1] + hashed_code.Substring(1, iteration) + codeMontant + hashed_code.Substring(iteration + 5, 31 - (5 + iteration)) + code_element[29 - iteration];
            }
            catch (Exception erv)
            {
                MessageBox.Show("Contacter le centre technique de quatetor : " + erv.Message, "Facture+ : Code recharge", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            return recharge;
        }

        /// <summary>
        /// Takes four random bytes as an unsigned integer modulo _chifMax, giving 0 to _chifMax -
        /// 1; a limit of zero or less returns 0 without touching the generator.
        /// </summary>
        public int aleatoire(int _chifMax)
        {
            if (_chifMax <= 0) { return 0; }
            byte[] _octets = new byte[4];
            _aleat.GetBytes(_octets);
            int _val = (int)(BitConverter.ToUInt32(_octets, 0) % (uint)_chifMax);
            return _val;
        }

        //-------Définition des fonctions codage licence-----
        public string generer_CodeLicence(string _NomSociete, int _CodeModule, bool Permanente, DateTime _dateEcheance)
        {
            // Layout: an 8-symbol date part or the fixed permanent marker, "U", 5 random symbols,
            // one symbol per name character, "ZF", the module number, random filler and a final
            // "Y". decoder_CodeLicence relies on this layout.
            string _CodeLicence = "";
            string _code = "";
            try
            {
                if (Permanente == true)
                {
                    _code = "ISYLDYRE";//Permanente
                }
                else
                {
                    //Décompose la date pour générer le code
                    string _dtJour = _dateEcheance.Day.ToString();
                    string _dtMois = _dateEcheance.Month.ToString();
                    string _dtAnnee = _dateEcheance.Year.ToString();
                    // Padding day and month to two digits keeps the date part at eight symbols,
                    // each digit d becoming code_element[d]; day 7 becomes "07", encoded as "A1".
                    _dtJour = (_dtJour.Length > 1) ? _dtJour : "0" + _dtJour;
                    _dtMois = (_dtMois.Length > 1) ? _dtMois : "0" + _dtMois;

                    for (int i = 0; i < 2; i++)
                    {
                        int _v = int.Parse(_dtJour.Substring(i, 1));
                        _code = _code + code_element[_v];
                    }
                    for (int i = 0; i < 2; i++)
                    {
                        int _v = int.Parse(_dtMois.Substring(i, 1));
                        _code = _code + code_element[_v];
                    }
                    for (int i = 0; i < 4; i++)
                    {
                        // Assumes a four-digit year; each digit again indexes code_element.
                        int _v = int.Parse(_dtAnnee.Substring(i, 1));
                        _code = _code + code_element[_v];
                    }
                }
                for (int i = 0; i < 5; i++)//ajout 5 valeurs pour augmenter la sécurité avec des caractères aléatoires
                {
                    int _c = aleatoire(29);
                    _CodeLicence = _CodeLicence + code_element[_c];
                }
                int _length = _NomSociete.Length;
                string alphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZ123";
                for (int i = 0; i < _length; i++)
                {
                    // Each name character is upper-cased and replaced by code_element at its index
                    // in alphabet, so 'C' (index 2) becomes 'X', while spaces and dashes become
                    // 'Y'. Any other character, such as '0' or an accented letter, gets index -1
                    // and throws, ending in the message box.
                    string sy = _NomSociete.Substring(i, 1).ToUpper();//Prend chaque contenu de _NomSociete
                    if (sy != " " && sy != "-")
                    {
                        int index = alphabet.IndexOf(sy);
                        _CodeLicence = _CodeLicence + code_element[index];
                    }
                    else
                    { _CodeLicence = _CodeLicence + "Y"; }

                }
                _CodeLicence = _CodeLicence + "Z";
                _CodeLicence = _CodeLicence + "F";
                // The module is appended as decimal text. The filler loop parses that text as one
                // char, so a module that is not a single digit throws as soon as a filler symbol
                // is drawn.
                _CodeLicence = _CodeLicence + _CodeModule;
                // Filler length is 42 - (16 + name length), e.g. 21 symbols for a five-character
                // name, and there is none for names of 26 characters or more. Filler never
                // contains 'F' or the module digit.
                for (int i = 0; i < 42 - (16 + _length); i++)
                {
                    int _c = aleatoire(29);
                    while (code_element[_c] == 'F' || code_element[_c] == char.Parse(_CodeModule.ToString()))
                    { _c = aleatoire(29); }
                    _CodeLicence = _CodeLicence + code_element[_c];
                }

            }
            catch (Exception erz)
            {
                MessageBox.Show("Contacter le centre technique de quatetor : " + erz.Message, "Salaire+ : Ajout Licence", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            // Even after an exception the parts built so far are wrapped with "U" and "Y".
            return _code + "U" + _CodeLicence + "Y";
        }
        //Decodage des Id Licence ou Id Installation
        public string decoder_CodeLicence(string _CodeLicence)
        {
            // Returns name + "|F" + module + "|" + flag, where flag is "1" for the permanent
            // marker, "0" for the second fixed marker, or "2" followed by "|dd/mm/yyyy" for a
            // dated licence; a dated licence for name "AB-C" with module 5 gives "AB-C|F5|2|" then
            // the date.
            string result = "|";
            string _dCod = "";
            string _noInstall = "";
            string _date = "";
            try
            {
                string _Iglobal = "A9X0B8W1D7V2E6T5F3S4GRIQJPKML";
                string _Iglobal2 = "ABCDEFGHIJKLMNOPQRSTUVWXYZ123";

                // code_element has no 'Z', so the first 'Z' is the separator, and the three
                // characters from it are "ZF" and the module digit.
                _dCod = _CodeLicence.Substring(_CodeLicence.IndexOf('Z'), 3);
                // Cutting there drops the module, the filler and the final "Y", leaving the date
                // part, "U", the five random symbols and the encoded name.
                _CodeLicence = _CodeLicence.Remove(_CodeLicence.IndexOf(_dCod));
                // 14 is 8 date symbols + "U" + 5 random symbols, so what remains is the encoded
                // name.
                _noInstall = _CodeLicence.Substring(14);
                _date = _CodeLicence.Substring(0, 8);

                _dCod = _dCod.Replace('Z', '|');

                if (_date == "ISYLDYRE" || _date == "ISULDURE")
                {
                    result += (_date == "ISYLDYRE") ? "1" : "0";
                    _date = "";
                }
                else
                {
                    result += "2";
                    char[] _dArr = _date.ToCharArray();
                    _date = "|";
                    for (int i = 0; i < 8; i++)
                    {
                        if (i == 2 || i == 4)
                        {
                            _date += "/";
                        }
                        // _Iglobal lists code_element in the same order, so IndexOf gives back the
                        // digit; slashes go before the third and fifth digits.
                        _date += _Iglobal.IndexOf(_dArr[i]);
                    }
                }

                char[] _noCArr = _noInstall.ToCharArray();
                char[] _GCArr = _Iglobal2.ToCharArray();

                _noInstall = "";
                for (int i = 0; i < _noCArr.Length; i++)
                {
                    // Reverses the name encoding: a symbol's index in _Iglobal picks the letter at
                    // the same index in _Iglobal2. 'Y' comes back as '-', so spaces in the
                    // original name also show as '-'.
                    if (_noCArr[i] != 'Y')
                    { _noInstall = _noInstall + _GCArr[_Iglobal.IndexOf(_noCArr[i])]; }
                    else
                    { _noInstall = _noInstall + "-"; }
                }
            }
            catch (Exception errr)
            {
                MessageBox.Show("Contacter le centre technique de quatetor : " + errr.Message, "Salaire+ : Ajout Licence", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            // After an exception the message box is shown and whatever was decoded so far is
            // returned, with result holding at least "|".
            return _noInstall + _dCod + result + _date;
        }

    }
}
