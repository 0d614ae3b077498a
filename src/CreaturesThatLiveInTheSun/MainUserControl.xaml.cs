/*
 * Runs a text adventure on a WPF UserControl. The player types a command into textBox1 and presses
 * Return; input_command splits it into a verb number and a NounType and charges a turn, then
 * do_command dispatches to a verb_ method and calls show_room to redescribe the room. All game
 * state lives in the p room table, the ob object table (each object's room field is its location,
 * with 13 meaning carried and 0 meaning out of play), the current room cp and a few flags. Output
 * builds up in szActionDescription and szRoomDescription, which DrawContents paints in OnRender
 * after InvalidateVisual. The visibility of textBox1 serves as the game-running flag:
 * adventure_over hides it, and check_fried, SaveGame, DrawContents and LoadGame test it.
 */
using System;
using System.Windows.Controls;
using Microsoft.Win32;
using System.IO;

namespace CreaturesThatLiveInTheSun
{
    public partial class MainUserControl : UserControl
    {
        /// <summary>
        /// Only the gronk attack rolls in input_command use it.
        /// </summary>
        public Random rnd = new Random(); // Make this public and global to the class

        /// <summary>
        /// A room: its description and the numbers of the five neighbouring rooms.
        /// </summary>
        struct place
        {
            public string name;
            /// <summary>
            /// Destination rooms indexed 0 north, 1 south, 2 east, 3 west, 4 up, with 0 meaning no
            /// exit. Arrays are reference types, so a write such as verb_splash's p[cp].exit[1]
            /// changes the stored room in place.
            /// </summary>
            public int[] exit;

            public place(string theName, int north, int south,
                int east, int west, int up)
            {
                exit = new int[5];

                name = theName;
                exit[0] = north;
                exit[1] = south;
                exit[2] = east;
                exit[3] = west;
                exit[4] = up;
            }
        };

        /// <summary>
        /// An item or fixture: its name, shown in room and inventory lists, and its current room.
        /// </summary>
        struct adventure_object
        {
            public string name;
            /// <summary>
            /// 0 is out of play, 1 to 12 is a room in p, and 13 is the player's hands.
            /// </summary>
            public int room;

            public adventure_object(string theName, int startingRoom)
            {
                name = theName;
                room = startingRoom;
            }

        };

        /// <summary>
        /// Inactive moves to AwaitingPassword when the orange button is pressed, and to Active when
        /// SRIL is said in the cockpit. Active is required for the black button to destroy the
        /// fighter. It is saved as an integer, so the order of the values matters to save files.
        /// </summary>
        enum SADARstate
        {
            Inactive,
            AwaitingPassword,
            Active
        };

        /// <summary>
        /// Each value equals the index of its word in szNounList, so input_command can count up
        /// from none and compare against szNounList[(int)noun]; last equals the list length, 40,
        /// one past GAME. NORT through UP must stay consecutive and in exit-array order because
        /// verb_go subtracts NORT to get a direction.
        /// </summary>
        enum NounType
        {
            none,		//0
            AIRL, BUTT, RED, BLUE, WHIT, YELL, GREE, BLAC, ORAN,
            SUIT, FUEL, LINE,   //20
            SOLA, DIST, BUCK, GOGG, RIVE, SALT, EYE, GRON, MAN, ALIE,
            CHAL, AIRP, FIGH, CARD, S, SRIL, CORO, DIAM, KEY, CASE,
            CONT,   //40
            NORT, SOUT, EAST, WEST, UP, GAME,
            last
        };

        /// <summary>
        /// Four-letter keys matched against the first four uppercased characters of the typed noun;
        /// index 0 is an empty placeholder paired with NounType.none.
        /// </summary>
        static string[] szNounList = 
            {
                "",
                "AIRL", "BUTT", "RED", "BLUE", "WHIT", "YELL", "GREE", "BLAC", "ORAN",
                "SUIT", "FUEL", "LINE",	//20
                "SOLA", "DIST", "BUCK", "GOGG", "RIVE", "SALT", "EYE", "GRON", "MAN", "ALIE",
                "CHAL", "AIRP", "FIGH", "CARD", "S", "SRIL", "CORO", "DIAM", "KEY", "CASE",
                "CONT",	//40
                "NORT", "SOUT", "EAST", "WEST", "UP", "GAME"
            };

        /// <summary>
        /// The index in this list is the verb number that do_command switches on, so entries can't
        /// be reordered or inserted without renumbering its cases; index 0 is a placeholder the
        /// search skips. Entries are at most four characters because only the first four uppercased
        /// characters of the typed verb are compared.
        /// </summary>
        static string[] szVerbList = 
            {
                "",
                "N","S","E","W","U",
                "GO",
                ".",
                "GET","TAKE",
                "PUT","DROP",
                "L","LOOK",
                "EXAM","I",
                "INVE",
                "PRES",
                "PUSH",
                "FEEL",
                "WEAR",
                "REMO",
                "WIPE",
                "CLEA",
                "BREA",
                "SAY",
                "HELP",
                "QUIT",
                "FILL",
                "OPEN",
                "UNLO",
                "SHOW",
                "SPLA",
                "POUR",
                "EMPT",
                "FOLL",
                "SAVE",
                "LOAD",
                "P"
            };

        /// <summary>
        /// Room table built by initialize_game. Index 0 is a blank room and 1 to 12 are the
        /// playable rooms that cp and ob[].room refer to.
        /// </summary>
        place[] p;

        /// <summary>
        /// Object table. An object's position here is its identity throughout the code (for example
        /// 5 is the suit and 10 the goggles), and its room field is its location. Many puzzles work
        /// by sending one object to 0 and putting another in the same place to show a change of
        /// state.
        /// </summary>
        adventure_object[] ob;

        /// <summary>
        /// Current room, an index into p; changed by move_dir, verb_go, verb_follow, verb_touch,
        /// the ending in show_room and loading.
        /// </summary>
        int cp;
        /// <summary>
        /// Only meaningful while the goggles, ob[10], are carried, which is why verb_drop clears
        /// it. It decides whether show_room finds a room too bright or too dark.
        /// </summary>
        bool wearingGoggles;
        /// <summary>
        /// Only meaningful while the suit, ob[5], is carried; check_fried kills the player outside
        /// when it is false.
        /// </summary>
        bool wearingBTASuit;
        SADARstate SADAR;
        /// <summary>
        /// Counts down once per accepted command in input_command, starting from 100. Below 20 a
        /// warning is printed each turn, and at 0 the game ends.
        /// </summary>
        int turnsRemaining;
        /// <summary>
        /// Set by the black button when the SADAR-guided shot lands. It is part of the ending check
        /// in show_room and stops the fighter reappearing on takeoff.
        /// </summary>
        bool fighterDestroyed;

        /// <summary>
        /// Optional window that is told to enable or disable its save-game menu item when the game
        /// ends or is reloaded; while it is null those calls are skipped.
        /// </summary>
        public MainWindow owner = null;
        /// <summary>
        /// Text drawn at the top of the control, rebuilt from scratch by each show_room.
        /// </summary>
        string szRoomDescription;
        /// <summary>
        /// Running log of messages. Commands append to it, trim_action_text caps its length, and
        /// DrawContents paints it bottom-aligned above the text box.
        /// </summary>
        string szActionDescription;

        /// <summary>
        /// Raw verb and noun text from the last command, kept so that replies from verb_what,
        /// verb_say and verb_go can echo the player's own wording.
        /// </summary>
        string verb_str;
        string noun_str;

        /// <summary>
        /// Order matters: initialize_game must fill p and ob before show_room reads them. The intro
        /// text is assigned afterwards, replacing rather than appending, which works because in the
        /// starting capsule show_room only writes szRoomDescription.
        /// </summary>
        public MainUserControl()
        {
            InitializeComponent();

            initialize_game();
            show_room();

            szActionDescription = 
"Your spaceship, which was designed to explore the sun, overburnt its fuel\n" +
"supply just as it landed on the sun's surface.  You have only a limited time\n" +
"to replenish it, since the layer of non-tempered hyperdiamond on your ship's\n" +
"surface is slowly evaporating in the sun's heat.\n";

            // Focus goes to the command box so typing works straight away.
            textBox1.Focus();
        }

        /// <summary>
        /// Paints the log, the room text and the prompt on top of the base rendering; the
        /// InvalidateVisual calls after each command and after loading are what trigger this.
        /// </summary>
        protected override void OnRender(System.Windows.Media.DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            DrawContents(drawingContext);
        }

        /// <summary>
        /// Keeps the log at or below 2048 characters by repeatedly cutting everything up to and
        /// including the first newline, so only whole oldest lines are removed. If the text is too
        /// long but has no newline, the loop stops and leaves it over the limit.
        /// </summary>
        private void trim_action_text()
        {
            while (szActionDescription.Length > 2048)
            {
                int index = szActionDescription.IndexOf('\n');
                if (index == -1)
                {
                    return;
                }
                szActionDescription = szActionDescription.Substring(index + 1);
            }
        }

        /// <summary>
        /// Resets all game state to the start and is called once from the constructor. The tables
        /// are built as new arrays, so the exit that verb_splash changes also starts closed.
        /// </summary>
        private void initialize_game()
        {
            // Each entry is a description followed by the rooms reached going north, south, east,
            // west and up, with 0 meaning no exit. For example, room 6 leads north to 7, south to
            // 5, east to 9 and west to 12.
            p = new place[]
            {
                new place("",0,0,0,0,0),
                new place("You are in your space capsule",0,0,0,11,0),
                new place("You are in the photosphere of Sol.  Above you is your slowly dissolving\ncapsule",
                    0,0,0,0,1),
                new place("You're on a river bank",0,0,0,2,0),
                new place("You are in a river of salt",0,0,0,0,3),
                new place("You are at the end of the river",6,0,0,4,0),
                new place("You are in the \"solar junction\"",7,5,9,12,0),
                new place("You are in a makeshift landing field",0,6,0,0,0),
                new place("You are in the Solar Challenger's cockpit",0,0,0,7,0),
                new place("You are in another solar flare area",0,0,0,6,0),
                new place("You are in an insignificant part of this granule",9,0,0,0,0),
                new place("You are in the engine room",0,0,1,0,0),
                new place("You're by a sunspot",0,0,6,0,0)
            };

            // Each entry is a name and a starting room; objects starting at 0 appear later when a
            // puzzle moves them in. The index of each entry is hard-coded in the verbs,
            // MapNounToObject and the take rules. Save files hold one line per entry, so adding or
            // reordering objects breaks old saves and all of those numbers.
            ob = new adventure_object[]
            {
                new adventure_object("",0),
                new adventure_object("Closed airlock",1),
                new adventure_object("Red button",1),
                new adventure_object("Open airlock",0),
                new adventure_object("Blue button",1),
                new adventure_object("Better-than-asbestos suit",11),		//5
                new adventure_object("Empty fuel line",11),
                new adventure_object("White button",1),
                new adventure_object("Solar disturbance",2),
                new adventure_object("Empty bucket",11),
                new adventure_object("Strange dark goggles",11),			//10
                new adventure_object("River of salt",3),
                new adventure_object("Hyperdiamond \"eye\"",0),
                new adventure_object("=Deadly gronk gronk=",5),
                new adventure_object("Stone gronk gronk",0),
                new adventure_object("Alien bluish-green man",6),			//15
                new adventure_object("Solar Challenger (airplane)",7),
                new adventure_object("Gold credit card",0),
                new adventure_object("Green button",8),
                new adventure_object("Black button",8),
                new adventure_object("Orange button",8),					//20
                new adventure_object("Gronk gronk fighter out window",0),
                new adventure_object("Landing field out window",8),
                new adventure_object("Chromosphere out window",0),
                new adventure_object("Solar disturbance",9),
                new adventure_object("Large hyperdiamond",10),				//25
                new adventure_object("Hyperdiamond key",0),
                new adventure_object("Locked sunspot case",12),
                new adventure_object("Unlocked sunspot case",0),
                new adventure_object("Container of solid fuel",0),
                new adventure_object("Line full of solid fuel",0),			//30
                new adventure_object("Empty container",0),
                new adventure_object("Bucket of salt",0),
                new adventure_object("Frozen hyperdiamond",0),
                new adventure_object("B.T.A. sheets protect everything",0)
            };

            cp = 1; // Your space capsule
            wearingGoggles = false;
            wearingBTASuit = false;
            SADAR = SADARstate.Inactive;

            turnsRemaining = 100;

            fighterDestroyed = false;
        }

        /// <summary>
        /// Kills the player for standing outside without the suit on. Outside means any room other
        /// than 1 and 11, or any room at all while the open airlock ob[3] sits in room 1; show_room
        /// uses the same light test. It acts only while textBox1 is visible, so a game that has
        /// already ended is not ended again.
        /// </summary>
        private void check_fried()
        {
            if ((textBox1.Visibility == System.Windows.Visibility.Visible) && !wearingBTASuit)
            {
                if ((cp > 1 && cp != 11) || ob[3].room == 1) // If you're outside
                {
                    szActionDescription += "The heat of the sun vaporizes you!  You're dead!!\n";
                    adventure_over();
                }
            }
        }

        /// <summary>
        /// Rebuilds szRoomDescription for room cp and checks the two situations that can end or
        /// change the game just by being somewhere: being fried outside, and meeting the alien's
        /// conditions. It runs after every command from do_command, after loading and from the
        /// constructor.
        /// </summary>
        private void show_room()
        {
            // Ending condition: standing in room 6, where the alien starts, with the fighter
            // destroyed and the key ob[26] carried. The block removes the alien and the key, moves
            // the player to room 12, swaps the locked case for the open one, places the fuel
            // container there and then redescribes the new room. The recursion stops because cp is
            // no longer 6 and the key is gone.
            if (cp == 6 && fighterDestroyed && ob[26].room == 13)
            {  // You saved the day!
                szActionDescription +=
"   The alien says: \"You have done well.\"\n" +
"He takes you to a nearby sunspot which was being used as a freezer, and takes\n" +
"your key.  He uses this to open a hyperdiamond case, and takes out something.\n" +
"   He turns to you and says, \"Goodbye!\"  He and your key then melt into the\n" +
"photosphere and disappear forever.\n";

                ob[15].room = 0;	// Get rid of that stupid little man
                ob[26].room = 0;	// and his home key
                cp = 12;			// Move our adventurers to the sunspot
                ob[28].room = cp;	// Store the case that they open
                ob[27].room = 0;	// The prior case, that was locked, doesn't exist anymore.
                ob[29].room = cp;	// That lovely can of solid fuel stays with U
                show_room();
                return;
            }

            // Outside without goggles hides everything and still runs check_fried. Inside with
            // goggles hides everything without it, since inside cannot fry. Both return before
            // objects and exits are listed.
            if ((cp > 1 && cp != 11) || ob[3].room == 1) // Outside room?
            {
                if (!wearingGoggles)
                {  // And not wearing the goggles...
                    szRoomDescription = "It's too bright to see!";
                    check_fried();
                    return;
                }
            }
            else if (wearingGoggles)
            {  // Wearing the goggles and not outside...
                szRoomDescription = "It's too dark to see!";
                return;
            }

            string[] szExitDescription = { "North", "South", "East", "West", "Up" };

            // Objects and exits are appended after the room name; the loop starts at 1, so the
            // blank ob[0] is skipped.
            szRoomDescription = p[cp].name + ".";
            {  // Write what objects are visible
                bool bListed = false;
                int nCurrentNameSum = 0;
                for (int i = 1; i < ob.Length; i++)
                {
                    if (ob[i].room == cp)
                    {
                        if (!bListed)
                        {
                            szRoomDescription += "  Visible items:\n\n";
                            bListed = true;
                        }

                        // Wraps the item list so each line stays near 77 characters. Each name
                        // adds its length plus 3 for the period and two spaces. For example, after
                        // a 40-character name the sum is 43, so a following 38-character name (43
                        // + 38 = 81) starts a new line, and the sum restarts at 0 before it is
                        // counted.
                        if ((ob[i].name.Length + nCurrentNameSum) > 77)
                        {
                            szRoomDescription += "\n";
                            nCurrentNameSum = 0;
                        }

                        szRoomDescription += ob[i].name + ".  ";
                        
                        nCurrentNameSum += ob[i].name.Length + 3;
                    }
                }
            }

            {  // Write the exits.
                bool bListed = false;
                // Exit index i lines up with szExitDescription, so each non-zero p[cp].exit[i]
                // names its direction; a room with no exits gets no exit line at all.
                for (int i = 0; i <= 4; i++)
                {
                    if (p[cp].exit[i] != 0)	/* there is an exit in this direction */
                    {
                        if (!bListed)
                        {
                            szRoomDescription += "\n\nObvious exits:";
                            bListed = true;
                        }
                        szRoomDescription += " " + szExitDescription[i];
                    }
                }
            }

            check_fried();	// Make sure we don't fall out of the Solar Challenger
            
            // Same ending test and effects as at the top of the method, applied after the room has
            // been described and check_fried has run.
            if (cp == 6 && fighterDestroyed && ob[26].room == 13)
            {  // You saved the day!
                szActionDescription +=
"   The alien says: \"You have done well.\"\n" +
"He takes you to a nearby sunspot which was being used as a freezer, and takes\n" +
"your key.  He uses this to open a hyperdiamond case, and takes out something.\n" +
"   He turns to you and says, \"Goodbye!\"  He and your key then melt into the\n" +
"photosphere and disappear forever.\n";

                ob[15].room = 0;	// Get rid of that stupid little man
                ob[26].room = 0;	// and his home key
                cp = 12;			// Move our adventurers to the sunspot
                ob[28].room = cp;	// Store the case that they open
                ob[27].room = 0;	// The prior case, that was locked, doesn't exist anymore.
                ob[29].room = cp;	// That lovely can of solid fuel stays with U
                show_room();
            }
            
        }

        /// <summary>
        /// Lays out the screen around textBox1: the action log above the box, the room description
        /// in a white band at the top, and the prompt level with the box. The local p is textBox1's
        /// top-left corner in this control's coordinates, and inside this method it hides the room
        /// table field of the same name.
        /// </summary>
        private void DrawContents(System.Windows.Media.DrawingContext dc)
        {
            // From the top...
            System.Windows.Point p = textBox1.TranslatePoint(new System.Windows.Point(0, 0), this);
            
            System.Windows.Media.FormattedText formattedText = new System.Windows.Media.FormattedText
            (
                szActionDescription,
                System.Globalization.CultureInfo.CurrentCulture,
                System.Windows.FlowDirection.LeftToRight,
                new System.Windows.Media.Typeface("Verdana"), 12.0f, System.Windows.Media.Brushes.Black
            );

            // The log is bottom-aligned 5 pixels above the text box, so as it grows its older
            // lines move up past the top of the control.
            dc.DrawText(formattedText, new System.Windows.Point(5, p.Y - formattedText.Height - 5));

            // From the bottom...
            formattedText = new System.Windows.Media.FormattedText
            (
                szRoomDescription,
                System.Globalization.CultureInfo.CurrentCulture,
                System.Windows.FlowDirection.LeftToRight,
                new System.Windows.Media.Typeface("Verdana"), 12.0f, System.Windows.Media.Brushes.Black
            );

            // Painted after the log, the white band is as tall as the room text plus 12 pixels, so
            // it covers any log lines that have scrolled up under it. The 2000-pixel width is
            // meant to span the control, and the rule at height + 10 separates the two areas.
            dc.DrawRectangle(System.Windows.Media.Brushes.White, null, new System.Windows.Rect(0, 0, 2000.0f, formattedText.Height + 12));
            dc.DrawText(formattedText, new System.Windows.Point(5, 5));

            dc.DrawLine(new System.Windows.Media.Pen(System.Windows.Media.Brushes.Black, 1), new System.Windows.Point(0, formattedText.Height + 10), new System.Windows.Point(2000, formattedText.Height + 10));

            // From the middle...
            if (textBox1.Visibility == System.Windows.Visibility.Visible)
            {
                formattedText = new System.Windows.Media.FormattedText
                (
                    "  ------> What now? ",
                    System.Globalization.CultureInfo.CurrentCulture,
                    System.Windows.FlowDirection.LeftToRight,
                    new System.Windows.Media.Typeface("Verdana"), 12.0f, System.Windows.Media.Brushes.Black
                );

                // The prompt is drawn only while the game runs, 4 pixels below the box's top edge,
                // with the same wording input_command writes into the log for each command.
                dc.DrawText(formattedText, new System.Windows.Point(5, p.Y + 4));
            }
        }

        // Event handler for the "Return" key in the text box. Most of the real work is done in input_command and do_command.
        private void textBox1_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Only Return acts; other keys are left to the text box's normal editing. A command
            // that fails to parse, or that ends the game inside input_command, is not executed,
            // but the box is still cleared, the log trimmed and the control redrawn.
            if (e.Key == System.Windows.Input.Key.Return)
            {
                string szCommand = textBox1.Text;
                int verb;
                NounType noun;
                if (input_command(szCommand, out verb, out noun))
                {
                    do_command(verb, noun);
                }
                textBox1.Text = String.Empty;
                trim_action_text();
                InvalidateVisual();
            }
        }

        // Input_command turns convert the text in szCommand to a verb and a noun.
        // Returns a 1 if a valid verb and noun were entered (if the verb doesn't need
        // a noun, like NORTH, the noun is ignored).
        // Updates the variable szActionDescription to echo the command.
        // Updates the globals verb_str and noun_str to what the user entered.
        private bool input_command(string szCommand, out int verb, out NounType noun)
        {
            // Outputs and the verb_str and noun_str fields are reset first, so a failed parse
            // leaves no stale values for the verb handlers.
            verb = 0;
            noun = NounType.none;
            verb_str = String.Empty;
            noun_str = String.Empty;

            // The command is echoed into the log before any checks, so even unknown or empty
            // commands appear there.
            szActionDescription += "  ------> What now?  " + szCommand + "\n";

            /* break szCommand into verb and noun, update local variables verb_str and szNounStr */
            int k;
            // The verb is everything up to the first space; with no space, the whole command is
            // the verb and k equals its length. For "take goggles", k stops at 4 and verb_str is
            // "take".
            for (k = 0; k < szCommand.Length && szCommand[k] != ' '; k++)
                ;

            verb_str = szCommand.Substring(0,k);

            /* See if there is a noun. */
            if (k < 30)
            {
                // Skips the spaces after the verb and takes the whole remainder as noun_str, which
                // may hold several words; only its first four characters are looked up. This runs
                // only when the verb is under 30 characters, so a longer verb leaves noun_str
                // empty.
                int t;
                for (t = k; t < szCommand.Length && szCommand[t] == ' '; t++)
                    ;
                if (t < szCommand.Length)
                    noun_str = szCommand.Substring(t);

            }

            /* convert the first four characters of verb_str to UPPERCASE and search for it */
            {
                // Cutting to four characters and uppercasing makes matching case-insensitive, so
                // any word sharing a listed prefix matches: "take", "Take" and "TAKEN" all become
                // TAKE, verb 9. An empty command becomes an empty string; the search skips index
                // 0, so it is reported as unknown.
                string szVerbToCheck = verb_str;
                if (szVerbToCheck.Length > 4)
                {
                    szVerbToCheck = szVerbToCheck.Substring(0,4);
                }
                szVerbToCheck = szVerbToCheck.ToUpper();

                for (k = 1; k < szVerbList.Length && szVerbToCheck != szVerbList[k]; k++)
                    ;

                if (k < szVerbList.Length)
                {
                    verb = k;
                } 
                else
                {
                    szActionDescription += "I don't know how to \"" + verb_str + "\" something.\n";
                    return false;
                }
            }

            /* If there was a noun, convert its first 4 characters to UPPERCASE and search for it */
            /* in this order: NOUN_TBL, DIR_TBL; do the enums in exactly this order! */
            if (!string.Equals(noun_str, string.Empty))
            {
                // The noun lookup works like the verb one: first four characters uppercased, then
                // a linear search starting at value 1 after incrementing from none. For "goggles"
                // the key is "GOGG", found at index 16, NounType.GOGG. Running off the end of the
                // list rejects the whole command.
                string szNounToCheck = noun_str;
                if (szNounToCheck.Length > 4)
                    szNounToCheck = szNounToCheck.Substring(0,4);

                szNounToCheck = szNounToCheck.ToUpper();

                // Start looking through the noun table.
                noun++;
                // Because NounType values equal list indexes, casting the list length to NounType
                // gives the stop value.
                for (; 
                    noun < (NounType)szNounList.Length && // Didn't reach the end of the list
                    szNounToCheck != szNounList[(int)noun];
                    noun++)
                    ;

                if (noun >= (NounType)szNounList.Length)
                {
                    szActionDescription += "I don't know what \"" + noun_str + "\" is.\n";
                    return false;
                }

            }

            // A turn is charged only after both words are recognised, so typos cost nothing; SAVE
            // gives its turn back in verb_save. Starting from 100, the 81st accepted command
            // brings the count to 19 and starts the warning. The 100th reaches 0 and ends the game
            // before that command runs.
            turnsRemaining--;
            if (turnsRemaining < 20)
            {
                szActionDescription += "Your space capsule's non-tempered hyperdiamond casing is disintegrating through!\n";
                if (turnsRemaining == 0)
                {  // Uh-oh!
                    szActionDescription += "... and your capsule has melted!\n";
                    adventure_over();
                    return false;
                }
            }

            // While the gronk ob[13] shares the room, each accepted command risks an attack.
            // Random.Next(1, 4) returns 1, 2 or 3, so one command in three is attacked, and
            // Next(1, 3) returns 1 or 2, so half of those attacks miss. On average one command in
            // six is fatal, and the fatal command is not executed.
            if (ob[13].room == cp  //  Same room as a gronk gronk
                && (rnd.Next(1, 4) == 1))
            {
                szActionDescription +=
                "A silvery line extends from one of the gronk gronk's fingers, and hits\n";
                if (rnd.Next(1, 3) == 1)
                {  // He missed
                    szActionDescription += "the photosphere.\n";
                }
                else
                {
                    szActionDescription += "you, piercing your suit!\n";
                    szActionDescription += "The heat of the sun vaporizes you!  You're dead!!\n";
                    adventure_over();
                    return false;
                }
            }

            return true; // Made it through OK!
        }

        private void do_command(int verb, NounType noun)
        {
            // Case numbers are indexes into szVerbList, so several spellings share a handler; for
            // example 12, 13 and 14 are L, LOOK and EXAM. Verbs 1 to 5 become exit indexes 0 to 4
            // by subtracting 1, matching the north, south, east, west, up order of place.exit.
            switch (verb)
            {
                case 1: // N
                case 2: // S
                case 3: // E
                case 4: // W
                case 5: // U
                    move_dir(verb - 1);
                    break;
                case 6: // GO
                    verb_go(noun);
                    break;
                case 7: // .
                case 8: // GET
                case 9: // TAKE
                    verb_take(noun);
                    break;
                case 10: // PUT
                case 11: // DROP
                    verb_drop(noun);
                    break;
                case 12: // L
                case 13: // LOOK
                case 14: // EXAM
                    verb_look(noun);
                    break;
                case 15: // I
                case 16: // INVE
                    verb_inventory();
                    break;
                case 17: // PRES
                case 18: // PUSH
                    verb_press(noun);
                    break;
                case 19: // FEEL
                    verb_feel(noun);
                    break;
                case 20: // WEAR
                    verb_wear(noun);
                    break;
                case 21: // REMO
                    verb_remove(noun);
                    break;
                case 22: // WIPE
                case 23: // CLEA
                    verb_wipe(noun);
                    break;
                case 24: // BREA
                    verb_break(noun);
                    break;
                case 25: // SAY
                    verb_say(noun);
                    break;
                case 26: // HELP
                    verb_help();
                    break;
                case 27: // QUIT
                    szActionDescription += "Coward!\n";
                    adventure_over();
                    break;
                case 28: // FILL
                    verb_fill(noun);
                    break;
                case 29: // OPEN
                case 30: // UNLO
                    verb_open(noun);
                    break;
                case 31: // SHOW
                    verb_show(noun);
                    break;
                case 32: // SPLA
                case 33: // POUR
                case 34: // EMPT
                    verb_splash();
                    break;
                case 35: // FOLL
                    verb_follow(noun);
                    break;
                case 36: // SAVE
                    verb_save();
                    break;
                case 37: // LOAD
                    verb_load();
                    break;
                case 38: // P
                    verb_drop(noun); // place
                    break;
            }

            // Runs after every verb, even one that only printed an error or ended the game, so the
            // room text, lighting, fry check and ending check are always current.
            show_room();
        }

        /// <summary>
        /// Moves one step along the exit table after three checks in order: the exit must exist,
        /// leaving the cockpit (room 8) requires the plane to be on the ground, and the gronk
        /// ob[13] blocks only north. The airborne test reads ob[22], the landing-field view from
        /// the cockpit, which the green button removes on takeoff and restores on landing.
        /// </summary>
        private void move_dir(int direc)
        {	// 0==north;  1==south;  2==east;  3==west;  4==up
            if (p[cp].exit[direc] == 0)
            {	/* can't go that direction from here */
                szActionDescription += "There is no way to go that direction.\n";
                return;
            }

            if (cp == 8 && ob[22].room != cp)
            {	/* In the air, but didn't land. */
                szActionDescription +=
"You step out of the corona and fall to your death at the sun's center.\n" +
"But you didn't feel it ... the corona fried you first.\n";

                adventure_over();
                return;
            }
            /* gronk gronk moving */
            if (ob[13].room == cp
                && direc == 0)
            {
                szActionDescription += "The gronk gronk won't let you pass!\n";
                return;
            }

            // For example, going east (direc 2) from room 6 sets cp to 9.
            cp = p[cp].exit[direc];	/* this is where we wind up */
            szActionDescription += "Ok\n";
        }

        /// <summary>
        /// Shared reply for verbs given no noun, echoing the verb as typed, as in "take what?".
        /// </summary>
        private void verb_what()
        {
            szActionDescription += verb_str + " what?\n";
        }

        /// <summary>
        /// Maps a noun to an object index. When a noun names several objects, it prefers the one in
        /// the given room; for example, FUEL gives 29 if the container is there, else 30 if the
        /// full line is there, else 6. Callers pass cp to find what is in view, or 13 to find what
        /// is carried. Nouns with no object, including directions, return 0, the blank placeholder.
        /// </summary>
        private int MapNounToObject(NounType noun, int room)
        {
		    /* these get associated with specific objects */
            switch (noun)
            {
                case NounType.AIRL:
                    return ((ob[3].room == room) ? 3 : 1);
                // Picks the first button found in the room, in the order red, blue, white, green,
                // black; if none is there, the orange button 20 is returned without checking.
                case NounType.BUTT:
                    if (ob[2].room == room)
                        return 2;
                    if (ob[4].room == room)
                        return 4;
                    if (ob[7].room == room)
                        return 7;
                    if (ob[18].room == room)
                        return 18;
                    if (ob[19].room == room)
                        return 19;
                    return 20;
                case NounType.RED:
                    return 2;
                case NounType.BLUE:
                    return 4;
                case NounType.WHIT:
                    return 7;
                case NounType.GREE:
                    return 18;
                case NounType.BLAC:
                    return 19;
                case NounType.ORAN:
                    return 20;
                case NounType.SUIT:
                    return 5;
                case NounType.FUEL:
                    if (ob[29].room == room)
                        return 29;
                    if (ob[30].room == room)
                        return 30;
                    return 6;
                case NounType.LINE:
                    if (ob[30].room == room)
                        return 30;
                    return 6;
                case NounType.SOLA:
                case NounType.DIST:
                    return 8;
                case NounType.BUCK:
                    if (ob[32].room == room)
                        return 32;
                    return 9;
                case NounType.GOGG:
                    return 10;
                case NounType.RIVE:
                    return 11;
                case NounType.SALT:
                    if (ob[32].room == room)
                        return 32;
                    return 11;
                case NounType.EYE:
                    return 12;
                // Returns 14 when it is in the room and otherwise 13, so after verb_show swaps
                // them the noun follows whichever one is present.
                case NounType.GRON:
                    if (ob[14].room == room)
                        return 14;
                    return 13;
                case NounType.MAN:
                case NounType.ALIE:
                    return 15;
                case NounType.CHAL:
                case NounType.AIRP:
                    return 16;
                case NounType.FIGH:
                    return 21;
                case NounType.CARD:
                    return 17;
		        /* following included to differentiate gronk guard diamond
                    * from river diamond */
                case NounType.DIAM:
                    if (ob[33].room == room)
                        return 33;
                    return 25;
                case NounType.KEY:
                    return 26;
                case NounType.CASE:
                    if (ob[27].room == room)
                        return 27;
                    return 28;
                case NounType.CONT:
                    if (ob[29].room == room)
                        return 29; /* open container of solid fuel */
                    return 31;

                default:
                    return 0;
            }
        }

        /// <summary>
        /// Moves a visible, portable object into the hands (room 13). The checks run in order: a
        /// noun is required, directions are refused, the locked case is held in place, fixtures are
        /// refused by number, the object must be in this room, and the number already held is
        /// limited.
        /// </summary>
        private void verb_take(NounType noun)
        {
            if (noun == NounType.none)
            {
                verb_what();
                return;
            }

            if (noun >= NounType.NORT && noun <= NounType.UP)
            {	/* I don't wanna take a direction! */
                szActionDescription += "I don't get it.\n";
                return;
            }

            int objectNumber = MapNounToObject(noun, cp);
            // Object 27 is not in the refusal list below, so this check is what keeps the locked
            // case in place while it is here.
            if (objectNumber == 27 && ob[27].room == cp)
            {
                szActionDescription += "It's locked to the sunspot.";
                return;
            }
            
            // Refusal list by object number. Anything matching is scenery or a fixture, such as
            // the airlocks, the fuel lines, the river, the gronks, the alien, the plane and the
            // cockpit buttons and views. It also covers the blank 0 and everything from 34 up.
            if ((objectNumber <= 3) || (objectNumber == 6) || (objectNumber == 7) ||
                (objectNumber == 8) || (objectNumber == 11) || ((objectNumber >= 13) && (objectNumber <= 16)) ||
                ((objectNumber >= 18) && (objectNumber <= 24)) || (objectNumber == 30) || (objectNumber >= 34))
            {
                szActionDescription += "It's beyond your power to do that.\n";
                return;
            }

            if (ob[objectNumber].room != cp)
            {
                szActionDescription += "You don't see it here.\n";
                return;
            }

            int i, nCarried = 0;

            for (i = 1; i < ob.Length; i++)
            {
                if (ob[i].room == 13)
                {
                    nCarried++;
                }
            }

            // The count is taken before adding, so with 6 held the take succeeds, and with 7 held
            // it is refused. Handlers that set room 13 directly, such as verb_look giving the card
            // or verb_fill, do not go through this limit.
            if (nCarried > 6)
            {
                szActionDescription += "You are currently holding too much. Try: INVENTORY\n";
                return;
            }

            szActionDescription += "Ok\n";
            // Room 13 is the hands, so the object now shows in verb_inventory and is what
            // verb_drop finds.
            ob[objectNumber].room = 13; // Take it

        }

        /// <summary>
        /// Lists every carried object into the log with the same 77-character wrapping as
        /// show_room, prints "Nothing at all" when none is held, then notes the worn suit and
        /// goggles. It reads state but changes none.
        /// </summary>
        private void verb_inventory()
        {
            bool bListed = false;
            int nCurrentNameSum = 0;

            szActionDescription += "You are currently holding the following:\n";
            
            for (int i=0; i<ob.Length; i++)
			{
				if (ob[i].room == 13)
				{
                    bListed = true;
                    if ((ob[i].name.Length + nCurrentNameSum) > 77)
                    {
                        szActionDescription += "\n";
                        nCurrentNameSum = 0;
                    }

                    szActionDescription += ob[i].name + ".  ";
					
					nCurrentNameSum += ob[i].name.Length + 3;
				}
			}
            
            if (!bListed)
			{
				szActionDescription += "Nothing at all";
			}
            
            szActionDescription +=  "\n";

            if (wearingBTASuit)
			{
				szActionDescription += "(You're wearing the B.T.A. suit)\n";
			}
			
			if (wearingGoggles)
			{
				szActionDescription += "(You're wearing the reflective goggles)\n";
			}
        }

        /// <summary>
        /// Puts a carried object down in the current room. The noun is mapped against room 13, so
        /// for nouns with variants the carried one is chosen; for example, BUCK gives the salt
        /// bucket 32 when that is held and the empty bucket 9 otherwise.
        /// </summary>
        private void verb_drop(NounType noun)
        {
            if (noun == NounType.none)
            {
                verb_what();
                return;
            }

            if (noun >= NounType.NORT && noun <= NounType.UP)
            {	/* I don't wanna drop a direction! */
                szActionDescription += "I don't get it.\n";
                return;
            }

            int objectNumber = MapNounToObject(noun, 13);
            if (ob[objectNumber].room != 13)
            {
                szActionDescription += "You aren't holding it.\n";
                return;
            }

            szActionDescription += "Ok\n";

            ob[objectNumber].room = cp;	/* Drop it. */

            /* see if it's the BTA suit or the goggles */
            if (objectNumber == 5)
            {
                // A dropped suit or pair of goggles can no longer be worn, so its flag is cleared;
                // otherwise check_fried and the light test in show_room would still treat it as
                // worn.
                wearingBTASuit = false;
            }
            else if (objectNumber == 10)
            {
                wearingGoggles = false;
            }
        }

        /// <summary>
        /// Gives extra text for a few nouns; every other noun, and no noun at all, gets "You see
        /// nothing special." Each case checks visibility on its own terms, mostly whether the
        /// object is here or carried.
        /// </summary>
        private void verb_look(NounType noun)
        {	
            switch (noun)
            {
                case NounType.SUIT:
                    if ((ob[5].room != cp) && (ob[5].room != 13))
                    {
                        szActionDescription += "You don't see it here.\n";
                        return;
                    }
                    szActionDescription +=
"It's made of hyperdiamond fabric.\n" +
"There is a yellow button on its left hand.\n";
                    break;
                case NounType.EYE:
                    if ((ob[12].room != cp) && (ob[12].room != 13))
                    {
                        szActionDescription += "You don't see it here.\n";
                        return;
                    }
                    szActionDescription += "It is marked, \"Medusa H.D. Company.\"\n";
                    break;
                // Looking at the alien requires it in the room. The first time, while the card
                // ob[17] is still at room 0, the card goes straight into the hands; after that its
                // room is no longer 0, so it is never given twice.
                case NounType.MAN: 
                case NounType.ALIE:
                    if (ob[15].room != cp)
                    {
                        szActionDescription += "You don't see it here.\n";
                        return;
                    }
                                   szActionDescription +=
"He says:\n\"I know of your problem, and I know how to solve it.  However, you will have to\n" +
"do two things before I will help you....\n" +
"\"First, you must defeat the great fighter of our enemies, the gronk gronks.\n" +
"None of our people are brave enough to fly the airplane.\n" +
"\"Secondly, you must get the key which will open the case.  I alone know how to\n" +
"control this key -- it won't work for you.\"\n";
                    
                    if (ob[17].room == 0)
                    {	/* card isn't out yet */
                        szActionDescription += "   He then slips something into your hands.\n";
                        ob[17].room = 13;	/* put the damn thing in the player's hands */
                    }
                    break;
                case NounType.CARD:
                    if (ob[17].room != 13)
                    {
                        szActionDescription += "You aren't holding it.\n";
                        return;
                    }
                    szActionDescription +=
"It is smudged; the only visible thing on it is an \"S\".\n";
                    break;
                case NounType.RIVE:
                case NounType.SALT:
                    if (cp != 4)
                        szActionDescription += "You see nothing special.\n";
                    else
                        szActionDescription += "The salt is too dense.  Your sense of sight can't penetrate it.\n";
                    break;
                // DIAM looks at the large diamond 25 first. If that is neither here nor held, the
                // frozen diamond 33 gets the plain reply when it is here or held, and otherwise
                // nothing is seen. Every branch returns, so this case never falls into default.
                case NounType.DIAM:
                    if ((ob[25].room != cp) && (ob[25].room != 13))
                    {
                        if ((ob[33].room == cp) || (ob[33].room == 13))
                        {
                            szActionDescription += "You see nothing special.\n";
                            return;
                        }
                        else
                        {
                            szActionDescription += "You don't see it here.\n";
                            return;
                        }
                    }
                    else
                    {
                        szActionDescription += "It has a big flaw in the center.\n";
                        return;
                    }
                default:
                    szActionDescription += "You see nothing special.\n";
                    break;
            }
        }

        /// <summary>
        /// Any noun gets the same refusal. The airlock is worked with the red button, and the case
        /// is opened by the alien in show_room.
        /// </summary>
        private void verb_open(NounType noun)
        {
            if (noun == NounType.none)
            {
                verb_what();
                return;
            }

            szActionDescription += "It won't budge!\n";
        }

        /// <summary>
        /// Handles every button, and most cases first check that the button object is in this room.
        /// The buttons drive the main puzzle state: red and blue control the airlock and its cover,
        /// white launches, yellow freezes the diamond, green flies the plane, and orange and black
        /// run SADAR and the attack.
        /// </summary>
        private void verb_press(NounType noun)
        {	
            switch (noun)
            {
                case NounType.none:
                    verb_what();
                    break;
                case NounType.BUTT:
                    szActionDescription += "Say again but use a color.\n";
                    break;
                // Toggles the airlock by which object is present: if the open airlock ob[3] is
                // here it is replaced by the closed one ob[1], otherwise the reverse.
                case NounType.RED:
                    if (ob[2].room != cp)	/* red button here? */
                    {
                        szActionDescription += "You don't see it here.\n";
                        break;
                    }
                    if (ob[3].room == cp)	/* perhaps not? */
                    {	/* opens inside */
                        szActionDescription += "Ok.  The cabin repressurizes and goes back down to temperature.\n";
                        ob[3].room = 0;
                        ob[1].room = cp;
                        break;
                    }
                    // Opening puts ob[3] in room 1, which makes every room count as outside for
                    // check_fried and the light test. Unless the suit is worn, the show_room after
                    // this command is fatal.
                    ob[3].room = cp;	/* open from outside */
                    ob[1].room = 0;
                    szActionDescription += "Whoosh!  The airlock opens.\n";
                    
                    // The cover ob[34] starts at room 0, so opening the airlock before the blue
                    // button has raised the cover destroys the capsule and ends the game.
                    if (ob[34].room == 0)
                    {
                        szActionDescription +=
"The console couldn't take the temperature!\n" +
"The capsule disintegrates from the inside out!\n";
                        adventure_over();
                    }	/* air is gone before airlock closed */

                    break;

                // Toggles the cover ob[34] between room 1 and room 0; unlike the other buttons, it
                // only checks that the player is in room 1.
                case NounType.BLUE:
                    if (cp != 1)
                    {
                        szActionDescription += "You don't see it here.\n";
                        return;
                    }
                    if (ob[34].room == 1) // Protective cover is here
                    {	/* In the open */
                        ob[34].room = 0; // Take it away
                        szActionDescription += "The protective cover recedes.\n";
                        // Lowering the cover while the airlock is open is fatal, the mirror of the
                        // check under the red button.
                        if (ob[3].room != 0)
                        {
                            szActionDescription +=
"The console couldn't take the temperature!\n" +
"The capsule disintegrates from the inside out!\n";
                            adventure_over();
                        }	/* exposed w/out cover */
                    }
                    else
                    {
                        ob[34].room = 1; // Put it here
                        szActionDescription += "A transparent cover envelops the interior of the capsule.\n";
                    }
                    break;
                
                // Launching needs the full fuel line ob[30] somewhere in play, which only
                // verb_fill sets up. Both outcomes, death through the open airlock or a safe
                // return, end the game.
                case NounType.WHIT:
                    if (ob[7].room != cp)
                    {
                        szActionDescription += "You don't see it here.\n";
                        break;
                    }
                    
                    if (ob[30].room == 0)
                    {
                        szActionDescription += "Nothing happened.  A warning light says, \"NO FUEL.\"\n";
                        break;
                    }
                    
                    szActionDescription += "The ship lurches, and launches.\n";
                    if (ob[3].room == 1)
                    {
                        szActionDescription +=
"The corona comes through the airlock.\n" +
"The intense heat of the corona vaporizes you!  You're dead!!\n";
                        adventure_over();
                        break;
                    }
                    
                    szActionDescription +=
"After a long, tedious flight, you splash down on Earth.\n" +
"Congratulations!  You've made it back safely.\n";
                    adventure_over();
                    break;
                // The suit's cold ray needs the suit carried and worn. It does nothing inside the
                // capsule or engine room while the airlock is closed.
                case NounType.YELL:  /* yellow button on suit */
                    if (ob[5].room != 13)
                    {
                        szActionDescription += "You can't do that ... yet!\n";
                        break;
                    }

                    if (!wearingBTASuit
                        || ((cp == 1 || cp == 11) && ob[3].room == 0))
                    {  // BTA suit on, outside.
                        szActionDescription += "Nothing happened.\n";
                        break;
                    }
                    
                    szActionDescription += "A ray of cold shoots from your fingertips, ";
                    // Freezing works on the large diamond 25 when it is here or carried. The
                    // frozen diamond 33 takes over its room, so a carried diamond stays carried,
                    // and 25 leaves play. Only the frozen one can be broken by verb_break.
                    if ((ob[25].room != cp) && (ob[25].room != 13))
                    {
                        szActionDescription += "doing nothing.\n";
                        break;
                    }

                    szActionDescription += "freezing the hyperdiamond\nextensively.\n";
                    ob[33].room = ob[25].room;	/* put the flawed diamond here */
                    ob[25].room = 0;
                    break;
                // Flies or lands the plane from the cockpit. Whether the chromosphere view ob[23]
                // is in this room serves as the airborne flag. Landing removes it and the fighter
                // and restores the landing-field view ob[22]; takeoff does the reverse and brings
                // in the fighter ob[21] only if it has not been destroyed.
                case NounType.GREE:
                    if (ob[18].room != cp)
                    {
                        szActionDescription += "You don't see it here.\n";
                        break;
                    }

                    if (ob[23].room == cp)
                    {
                        szActionDescription += "The Solar Challenger lands where it took off.\n";
                        ob[23].room = 0;	/* take the tail from the cockpit */
                        ob[21].room = 0;	/* fighter, too */
                        ob[22].room = cp;	/* now show it landed
                                                    in the field */
                    }
                    else
                    {
                        szActionDescription += "The Solar Challenger miraculously takes off.\n";
                        ob[22].room = 0;	/* not in the field anymore */
                        ob[23].room = cp;	/* show that it's in the
                                                    cockpit now */
                        if (!fighterDestroyed)
                        {
                            ob[21].room = cp;	/* if fighter exists,
                                                    put in it cockpit */
                        }
                    }
                    break;

                // Fires at the fighter. The fighter must be in the cockpit view, which means
                // airborne with it not yet destroyed, and SADAR must be Active, or the shot
                // misses. A hit sets fighterDestroyed, which the ending needs.
                case NounType.BLAC:
                    if (ob[19].room != cp)
                    {
                        szActionDescription += "You don't see it here.\n";
                        break;
                    }
                    szActionDescription += "A cold ray shoots out before you, and ";
                    if (ob[21].room != cp)
                    {
                        szActionDescription += "does nothing.\n";
                        break;
                    }

                    if (SADAR != SADARstate.Active)
                    {
                        szActionDescription += "the fighter evades it.\n";
                        break;
                    }
                    szActionDescription +=
"hits the fighter square.\n" +
"The fighter goes brittle, and shatters into fragments!\n";
                    fighterDestroyed = true;
                    ob[21].room = 0;	/* poof! */
                    break;
                // Arms the password prompt by moving SADAR to AwaitingPassword; once Active it
                // stays Active. verb_say completes the sequence.
                case NounType.ORAN: /* Prepare for attack..*/
                    if (ob[20].room != cp)
                    {
                        szActionDescription += "You don't see it here.\n";
                        break;
                    }

                    if (SADAR == SADARstate.Active)
                    {
                        szActionDescription += "Nothing happens.\n";
                        break;
                    }
                    szActionDescription += "A mechanical voice intones, \"What is the password?\"\n";
                    SADAR = SADARstate.AwaitingPassword;
                    break;
                default:
                    szActionDescription += "It's beyond your power to do that.\n";
                    break;
            }
        }

        /// <summary>
        /// Needs a noun and the red button ob[2] in this room, whatever the noun is, then appends
        /// the portal text and moves the player to room 4.
        /// </summary>
        private void verb_touch(NounType noun)
        {
            if (noun == NounType.none)
            {
                verb_what();
                return;
            }

            if (ob[2].room != cp)	/* red button here? */
            {
                szActionDescription += "You don't see it here.\n";
                return;
            }

            szActionDescription +=
"The portal dematerializes with a \"Whoosh!\". Evidently the pyramid was sealed in\n" +
"a vacuum. You scurry through the portal just before the outside materializes\n" +
"again.\n";
            cp = 4;
        }


        /// <summary>
        /// Sets the worn flag for the suit or goggles only when that object is carried and not
        /// already worn; every other noun is refused.
        /// </summary>
        private void verb_wear(NounType noun)
        {
            if (noun == NounType.none)
            {
                verb_what();
                return;
            }
            else if (noun == NounType.SUIT)
            {
                if (ob[5].room != 13)
                {
                    szActionDescription += "You aren't holding it.\n";
                    return;
                }
                if (wearingBTASuit)
                {
                    szActionDescription += "You already are.\n";
                    return;
                }

                szActionDescription += "Ok\n";
                wearingBTASuit = true;
            }
            else if (noun == NounType.GOGG)
            {
                if (ob[10].room != 13)
                {
                    szActionDescription += "You aren't holding them.\n";
                    return;
                }
                if (wearingGoggles)
                {
                    szActionDescription += "You already are.\n";
                    return;
                }

                szActionDescription += "Ok\n";
                wearingGoggles = true;
            }
            else
            {
                szActionDescription += "It's beyond your power to do that.\n";
            }
        }

        /// <summary>
        /// Nouns other than river or salt are handled as LOOK. Feeling the river works only in room
        /// 4 and finds the eye ob[12], which starts at room 0, placing it in this room.
        /// </summary>
        private void verb_feel(NounType noun)
        {
            if (noun == NounType.none)
            {
                verb_what();
                return;
            }
            else if (noun != NounType.RIVE && noun != NounType.SALT)
            {
                verb_look(noun);
            }
            else
            {
                if (cp != 4)
                {
                    szActionDescription += "You need to be IN the river to feel along its bottom.\n";
                    return;
                }

                // Once the eye has any room other than 0, here, carried or elsewhere, it cannot be
                // found again.
                if (ob[12].room != 0)	/* diamond was there */
                {
                    szActionDescription += "You feel nothing special.\n";
                    return;
                }

                szActionDescription += "As you feel along the river bottom, you dislodge something.\n";
                ob[12].room =  cp;	/* now diamond there */
            }
        }

        /// <summary>
        /// Needs a noun and is refused in rooms below 5 and in room 8. Elsewhere, if the eye ob[12]
        /// is here, it is replaced in this room by the frozen diamond ob[33]; otherwise the reply
        /// depends on whether the flare ob[24] is here.
        /// </summary>
        private void verb_use(NounType noun)
        {
            if (noun == NounType.none)
            {
                verb_what();
                return;
            }

            if (cp < 5 || cp == 8)
            {
                szActionDescription += "Sorry. There seems to be some Chaotic interference in this area.\n";
                return;
            }

            if (ob[12].room == cp)
            {
                szActionDescription += "The guard is off-guard!\n";
                ob[12].room = 0;		/* the guard's diamond */
                ob[33].room = cp;		/* have it, instead, here */
                return;
            }
            else if (ob[24].room == cp)
            {
                szActionDescription += "The gate attendant seems friendlier already!\n";
                return;
            }
            else
            {
                szActionDescription += "Ok\n";
            }
        }

        /// <summary>
        /// Handles named destinations that are not plain exits, first checking that the matching
        /// object is in this room; direction nouns are passed to move_dir.
        /// </summary>
        private void verb_go(NounType noun)
        {
            switch (noun)
            {
                case NounType.none:
                    szActionDescription += "Go where?\n";
                    return;
                case NounType.RIVE:
                case NounType.SALT:
                    // The river object ob[11] starts in room 3, the river bank, and entering it
                    // moves the player to room 4.
                    if (ob[11].room != cp)
                    {
                        szActionDescription += "You don't see it here.\n";
                        break;
                    }
                    cp = 4;
                    break;
                // Requires the open airlock ob[3] rather than the closed one in this room, and
                // always leads to room 2, outside the capsule.
                case NounType.AIRL:
                    if (ob[1].room == cp)
                    {	/* airlock closed & outside */
                        szActionDescription += "You can't.  It's closed.\n";
                        break;
                    }
                    if (ob[3].room != cp)
                    {	/* airlock not open & inside */
                        szActionDescription += "You don't see it here.\n";
                        break;
                    }
                    szActionDescription += "Ok\n";

                    cp = 2;	/* outside the capsule */
                    break;
                // Both flare objects answer to SOLA and DIST. A yes/no message box asks first, and
                // any answer but Yes cancels.
                case NounType.SOLA:
                case NounType.DIST:
                    if (ob[24].room != cp && ob[8].room != cp)
                    {/* chromosphere here? */
                        szActionDescription += "You don't see it here.\n";
                        break;
                    }

                    if (System.Windows.MessageBox.Show("Are you just going to walk through that solar flare?", "",
                        System.Windows.MessageBoxButton.YesNo) != System.Windows.MessageBoxResult.Yes)
                    {
                        szActionDescription += "A wise decision.\n";
                        break;
                    }
	
                    // The flare ob[24], which starts in room 9, is fatal; otherwise the flare here
                    // is ob[8], and walking through it leads to room 3.
                    if (ob[24].room == cp)
                    {
                        szActionDescription += "This flare was too hot for your suit to handle!  You're dead!!\n";
                        adventure_over();
                        break;
                    }

                    szActionDescription += "Ok\n";
                    cp = 3;	// Move to flare room

                    break;

                case NounType.CHAL:
                case NounType.AIRP:
                    if (ob[16].room != cp)
                    {
                        szActionDescription += "You don't see it here.\n";
                        break;
                    }
                    cp = 8;
                    break;

                case NounType.NORT:
                case NounType.SOUT:
                case NounType.EAST:
                case NounType.WEST:
                case NounType.UP:
                    // NORT to UP are consecutive in NounType and in the same order as place.exit,
                    // so subtracting NORT gives the exit index; for example, GO WEST gives 37 - 34
                    // = 3.
                    move_dir((int)noun - (int)NounType.NORT);
                    break;

                case NounType.BUCK:
                case NounType.GOGG:
                default:
                    // Echoes noun_str as typed, for example "You can't go to a bucket."
                    szActionDescription += "You can't go to a " + noun_str + ".\n";
                    break;
            }
        }

        /// <summary>
        /// Only the carried card responds, showing the full word whose first four letters form the
        /// SRIL noun that verb_say accepts.
        /// </summary>
        private void verb_wipe(NounType noun)
        {
            if (noun == NounType.none)
            {
                verb_what();
                return;
            }

            if (noun != NounType.CARD)
            {
                szActionDescription += "It's beyond your power to do that.\n";
                return;
            }

            if (ob[17].room != 13)
            {
                szActionDescription += "You aren't holding it.\n";
                return;
            }

            szActionDescription +=
"Briefly, you see the full word, \"Srill,\" but the card quickly smudges up\n" +
"again.\n";
        }

        /// <summary>
        /// Two fills, each done by trading objects rather than setting a flag: a carried empty
        /// bucket becomes the salt bucket, and a carried fuel container empties into the fuel line.
        /// </summary>
        private void verb_fill(NounType noun)
        {
            if (noun == NounType.none)
            {
                verb_what();
                return;
            }

            if (noun == NounType.BUCK)
            {	/* fill the SALT bucket */
                // The bucket fills either in the river itself (room 4) or where the river object
                // ob[11] is, and it must be carried. ob[9] leaves play and ob[32] goes straight to
                // the hands.
                if (ob[9].room != 13 || (cp != 4 && ob[11].room != cp))
                {  // In the salt, holding the bucket?
                    szActionDescription += "You can't do that ... yet!\n";
                    return;
                }

                szActionDescription += "Ok\n";
                ob[9].room = 0;	/* bucket gone */
                ob[32].room = 13;/* salt bucket taken */
            }
            else if (noun == NounType.FUEL || noun == NounType.LINE)
            {
                // Needs the empty line ob[6] in this room (it starts in the engine room, 11) and
                // the container ob[29] carried. Afterwards the full line ob[30] is in place for
                // the white button to find, and the empty container ob[31] replaces the full one
                // in the hands.
                if (ob[6].room != cp || ob[29].room != 13)
                {
                    szActionDescription += "You can't do that ... yet!\n";
                    return;
                }

                szActionDescription += "Ok\n";

                ob[30].room = cp;	/* can of solid fuel goes into fuel line */
                ob[6].room = 0;		/* and the line disappears */
                ob[29].room = 0;	/* and the can is empty */
                ob[31].room = 13;	/* so you can drop it */
            }
            else
                szActionDescription += "It's beyond your power to do that.\n";
        }

        /// <summary>
        /// Empties the carried salt bucket anywhere and returns the empty bucket, so it can be
        /// refilled and tried again. SPLA, POUR and EMPT take no noun.
        /// </summary>
        private void verb_splash()
        {
            if (ob[32].room != 13)
            {
                szActionDescription += "You can't do that ... yet!\n";
                return;
            }

            ob[32].room = 0;	/* it's gone */
            ob[9].room = 13;	/* bucket's empty */

            // Only the flare ob[24], which starts in room 9, can be put out, so the player is then
            // in room 9. That is why SaveGame stores p[9].exit[1].
            if (ob[24].room != cp)
            {
                szActionDescription += "Ok\nSoaks into the photosphere.\n";
                return;
            }

            szActionDescription +=
"It put out the solar flare!  That's incredible!\n";
            ob[24].room = 0; /* not here anymore */
            p[cp].exit[1] = 10; // With the solar flare gone, the south exit opens.
        }

        /// <summary>
        /// Showing the carried eye where ob[13] is present swaps ob[13] out and ob[14] into this
        /// room. Removing ob[13] stops its attacks in input_command and its north block in
        /// move_dir.
        /// </summary>
        private void verb_show(NounType noun)
        {
            if (noun == NounType.none)
            {
                verb_what();
                return;
            }

            // Any noun other than EYE, or showing the held eye where ob[13] is absent, does
            // nothing; if the eye is not held, the next check reports that.
            if (noun != NounType.EYE || (ob[12].room == 13 && ob[13].room != cp))
            {
                szActionDescription += "Nothing happens.\n";
                return;
            }

            if (ob[12].room != 13)
            {
                szActionDescription += "You aren't holding it.\n";
                return;
            }
            
            szActionDescription +=
"Good work!  The Medusa H.D. Company comes through again!\n";

            ob[13].room = 0;	/* nuke stone gronk gronk */
            ob[14].room = cp;	/* replace with live one */
        }

        /// <summary>
        /// Following the river works only from inside it, room 4, and moves the player to room 5.
        /// </summary>
        private void verb_follow(NounType noun)
        {
            if (noun == NounType.none)
            {
                verb_what();
                return;
            }

            if (noun != NounType.RIVE && noun != NounType.SALT)
            {
                szActionDescription += "It's not going anywhere.\n";
                return;
            }
            if (cp != 4)
            {
                szActionDescription += "You can't do that ... yet!\n";
                return;
            }
            szActionDescription += "Ok\n";
            cp = 5;
        }

        /// <summary>
        /// Ends the game with the victory text when the salt bucket ob[32] is here or carried, and
        /// refuses otherwise.
        /// </summary>
        private void verb_wish()
        {
            if (ob[32].room != cp && ob[32].room != 13)
            {
                szActionDescription += "You can't do that ... yet!\n";
                return;
            }

            szActionDescription +=
"In a soundless concussion of darkness, you find yourself on the far side of the\n" +
"mountain! The victory is yours -- and the galaxy's.\n";

            adventure_over();
        }

        /// <summary>
        /// Requires a noun, then behaves exactly like verb_wish whatever the noun is.
        /// </summary>
        private void verb_make(NounType noun)
        {
            if (noun == NounType.none)
            {
                verb_what();
                return;
            }
            verb_wish();
        }

        /// <summary>
        /// Needs the open case ob[28] in this room and the container ob[29] at room 0, then puts
        /// ob[29] in the hands; once ob[29] has any other room, it replies that it has already been
        /// done.
        /// </summary>
        private void verb_pluck()
        {
            if (ob[28].room != cp)
            {
                szActionDescription += "You can't do that ... yet!\n";
                return;
            }

            if (ob[29].room != 0)
            {
                szActionDescription += "Already been done.\n";
                return;
            }

            szActionDescription +=
"Pook! One of its eyes pops out in your hand, but instantly grows back!\n" +
"It's mad, now!!\n";
            ob[29].room = 13;
        }

        /// <summary>
        /// Echoes the spoken word as typed, then acts only on the password.
        /// </summary>
        private void verb_say(NounType noun)
        {
            if (noun == NounType.none)
            {
                verb_what();
                return;
            }

            szActionDescription += "Ok, \"" + noun_str + "\"\n";

            if (noun == NounType.S || noun == NounType.SRIL)
            {
                // The bare letter S parses as its own noun and always gets "Nothing happens." SRIL
                // works only in the cockpit, room 8, after the orange button has set
                // AwaitingPassword, and it moves SADAR to Active.
                if (noun == NounType.S || cp != 8 || SADAR != SADARstate.AwaitingPassword)
                {
                    szActionDescription += "Nothing happens.\n";
                    return;
                }
            
                szActionDescription += "A mechanical voice intones, \"SADAR tracking activated.\"\n";
                SADAR = SADARstate.Active;
            }
        }

        /// <summary>
        /// The only hint given depends on the room: in the river, room 4, it points toward FOLLOW.
        /// </summary>
        private void verb_help()
        {
            if (cp == 4)
            {
                szActionDescription += "Rivers usually lead somewhere, don't they?\n";
                return;
            }

            szActionDescription += "What do you want me to do?  Throw you a life preserver?!?\n";
        }

        /// <summary>
        /// The counterpart of verb_wear: it clears the worn flag while leaving the object carried,
        /// unlike verb_drop.
        /// </summary>
        private void verb_remove(NounType noun)
        {
            if (noun == NounType.none)
            {
                verb_what();
                return;
            }

            if (noun == NounType.SUIT)
            {
                if (ob[5].room != 13)
                {
                    szActionDescription += "You aren't holding it.\n";
                    return;
                }

                if (!wearingBTASuit)
                {
                    szActionDescription += "You aren't wearing it.\n";
                    return;
                }
                
                szActionDescription += "Ok\n";
                wearingBTASuit = false;
            }
            else if (noun == NounType.GOGG)
            {
                if (ob[10].room != 13)
                {
                    szActionDescription += "You aren't holding them.\n";
                    return;
                }

                if (!wearingGoggles)
                {
                    szActionDescription += "You aren't wearing them.\n";
                    return;
                }
                
                szActionDescription += "Ok\n";
                wearingGoggles = false;
            }
            else
            {
                szActionDescription += "It's beyond your power to do that.\n";
            }
        }

        /// <summary>
        /// Only DIAM can be broken. The large diamond 25 is refused as too tough if here or
        /// carried, so it must first be frozen with the suit's yellow button.
        /// </summary>
        private void verb_break(NounType noun)
        {
            if (noun == NounType.none)
            {
                verb_what();
                return;
            }

            if (noun != NounType.DIAM)
            {
                szActionDescription += "It's beyond your power to do that.\n";
                return;
            }

            if (ob[25].room == 13 || ob[25].room == cp)
            {
                szActionDescription += "It's too tough!\n";
                return;
            }
            
            if (ob[33].room != 13 && ob[33].room != cp)	/* not here or held */
            {
                szActionDescription += "You don't see it here.\n";
                return;
            }
            
            szActionDescription += "KSSSH!  The imperfection certainly has a weird shape!\n";
            // The key takes over the frozen diamond's room, here or in the hands. Carrying it to
            // room 6 is part of the ending in show_room.
            ob[26].room = ob[33].room;	/* replaced with a key here */
            ob[33].room = 0;
        }

        /// <summary>
        /// Writes the changeable state to a text file, one value per line, in the order verb_load
        /// reads it. Nothing is written once the game has ended. A failure to create the file is
        /// reported in the log, and nothing is saved.
        /// </summary>
        internal void SaveGame()
        {
            if (textBox1.Visibility != System.Windows.Visibility.Visible)
            {   // Adventure already over
                return;
            }

            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
            dlg.DefaultExt = ".sav";
            dlg.Filter = "Save files (.sav)|*.sav";

            if (dlg.ShowDialog() == true)
            {
                if (dlg.FileName != null)
                {
                    string szFileName = dlg.FileName;

                    System.IO.StreamWriter fp;

                    try
                    {
                        fp = new System.IO.StreamWriter(szFileName);
                    }
                    catch (System.Exception excpt)
                    {
                        szActionDescription += "Error creating file \"" + szFileName + "\":\n" + excpt.Message + "\n";
                        return;
                    }

                    // One line per object gives each object's room, so the file's length depends
                    // on the size of the ob table.
                    for (int i = 0; i < ob.Length; i++)
                    {
                        fp.WriteLine(ob[i].room);
                    }

                    // The only exit changed at run time is this one, opened by verb_splash, so it
                    // is the only part of p that is saved.
                    fp.WriteLine(p[9].exit[1]);

                    fp.WriteLine(cp);

                    // bool.ToString writes True or False, which bool.Parse reads back.
                    fp.WriteLine(wearingBTASuit.ToString());

                    fp.WriteLine(wearingGoggles.ToString());

                    fp.WriteLine((int)SADAR);

                    fp.WriteLine(fighterDestroyed.ToString());

                    fp.WriteLine(turnsRemaining);

                    fp.Flush();
                    fp.Close();
                }
            }

        }

        /// <summary>
        /// SAVE typed as a command opens the same dialog as the menu path.
        /// </summary>
        private void verb_save()
        {
            if (turnsRemaining > 0)
            {	// Compensate because using this verb uses a
                // turn, even though the game is saved before
                // the adventure is illegally ended.
                turnsRemaining++;
            }

            SaveGame();
        }

        /// <summary>
        /// Entry point for loading from outside the command box. After a successful load it revives
        /// a finished game by showing and focusing the text box and re-enabling the owner's save
        /// item. It then redescribes the room and redraws whether or not the load worked.
        /// </summary>
        internal void LoadGame()
        {
            bool bOK = verb_load();
            if (bOK)
            {
                if (textBox1.Visibility != System.Windows.Visibility.Visible)
                {
                    textBox1.Visibility = System.Windows.Visibility.Visible;
                    textBox1.Focus();

                    if (owner != null)
                    {
                        owner.EnableSaveGameMenuItem(true);
                    }
                }
            }

            show_room();
            InvalidateVisual();
        }

        /// <summary>
        /// Shows an open-file dialog and reads values in the order SaveGame writes them,
        /// overwriting live state as it goes. It returns true only when every value parsed;
        /// cancelling or failing to open the file returns false with state untouched.
        /// </summary>
        private bool verb_load()
        {
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.DefaultExt = ".sav";
            dlg.Filter = "Save files (.sav)|*.sav";

            if (dlg.ShowDialog() == true)
            {
                if (dlg.FileName != null)
                {
                    string szFileName = dlg.FileName;

                    StreamReader fp;
                    try
                    {
                        fp = new StreamReader(szFileName);
                    }
                    catch (System.Exception excpt)
                    {
                        szActionDescription += "Could not open \"" + szFileName + "\":\n" + excpt.Message + "\n";
                        return false;
                    }

                    string line;
                    try
                    {
                        int i;
                        // A file with fewer lines than expected makes ReadLine return null, and
                        // the parse of that null throws, which is caught below.
                        for (i = 0; i < ob.Length; i++)
                        {
                            line = fp.ReadLine();
                            ob[i].room = int.Parse(line);
                        }

                        line = fp.ReadLine();
                        p[9].exit[1] = int.Parse(line);

                        line = fp.ReadLine();
                        cp = int.Parse(line);

                        line = fp.ReadLine();
                        wearingBTASuit = bool.Parse(line);

                        line = fp.ReadLine();
                        wearingGoggles = bool.Parse(line);

                        line = fp.ReadLine();
                        SADAR = (SADARstate)int.Parse(line);

                        line = fp.ReadLine();
                        fighterDestroyed = bool.Parse(line);

                        line = fp.ReadLine();
                        turnsRemaining = int.Parse(line);
                        fp.Close();
                    }
                    catch (System.Exception excpt)
                    {
                        // A read error can leave state half loaded, so the game is ended rather
                        // than continued.
                        szActionDescription += "Error reading \"" + szFileName + "\":\n" + excpt.Message + "\n";
                        adventure_over();
                        return false;
                    }

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Needs a noun and the red button ob[2] here or carried, whatever the noun is, then
        /// appends a fixed translation line.
        /// </summary>
        private void verb_read(NounType noun)
        {
            if (noun == NounType.none)
            {
                verb_what();
                return;
            }

            if (ob[2].room != cp && ob[2].room != 13)
            {
                szActionDescription += "You don't see it here.\n";
                return;
            }
            
            szActionDescription += "It translates into, \"Touch and go.\"\n";
        }

        /// <summary>
        /// Needs a noun, then appends a fixed reply without changing any state.
        /// </summary>
        private void verb_hit(NounType noun)
        {
            if (noun == NounType.none)
            {
                verb_what();
                return;
            }
            
            szActionDescription += "Baam! You made it fly apart!\n";
        }

        /// <summary>
        /// Needs a noun, then appends a fixed reply without changing any state.
        /// </summary>
        private void verb_hypnotize(NounType noun)
        {
            if (noun == NounType.none)
            {
                verb_what();
                return;
            }
            
            szActionDescription += "Be more specific as to how.\n";
        }

        /// <summary>
        /// Ends the game by hiding textBox1, the flag every other check reads, so no more commands
        /// can be typed while the log stays on screen. The owner's save item is disabled, and
        /// LoadGame is the way back into play.
        /// </summary>
        private void adventure_over()
        {
            textBox1.Visibility = System.Windows.Visibility.Hidden;

            if (owner != null)
            {
                owner.EnableSaveGameMenuItem(false);
            }

            szActionDescription += "\n\nThe adventure has ended.\n\n";
        }
    }
}
