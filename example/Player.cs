/*
 * Turns one text command into engine input and reports the result. Do splits the line and finds
 * its target: Block and Collider pick objects by index or name, and click finds a button by name.
 * It drives Engine with a run, tap, contact or key press, or moves the ball or invokes the button.
 * Most commands then take one Engine.Step and end with the Status line; wait, show, an unknown
 * word and a click that finds no button return at once. Game is looked up afresh on every call, so
 * commands follow scene changes. Missing or unparsable words throw out of Do.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The player's commands, one a line; each does the engine's part (touch, physics contacts,
    /// time) and answers with what it did.
    /// </summary>
    public static class Player
    {
        public static string Do(string line)
        {
            // Runs of spaces give no empty words, so "tap  1 0" parses like "tap 1 0".
            var words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return "";
            string done;
            switch (words[0])
            {
                case "wait":
                    // Returns here without the Step after the switch, and echoes the seconds as
                    // typed.
                    Engine.Run(Number(words[1]));
                    return string.Format("waited {0} s; {1}", words[1], Status());
                case "tap":
                    var block = Block(words, 1);
                    Engine.Tap(block.gameObject, block.transform.position);
                    done = string.Format("tapped block {0} {1}", words[1], words[2]);
                    break;
                case "ball":
                    var ball = Game().Ball.transform;
                    // Only the local y changes: x is kept and z is set to 0.
                    ball.localPosition = new Vector3(ball.localPosition.x, Number(words[1]), 0);
                    done = "ball at " + words[1];
                    break;
                case "enter":
                    int next;
                    var trigger = Collider(words, 1, out next);
                    var other = next < words.Length ? Collider(words, next, out next) : Game().Ball.GetComponent<Collider2D>();
                    Engine.Enter(trigger, other);
                    done = string.Format("{0} entered {1}", other.name, trigger.name);
                    break;
                case "hit":
                    var hitBlock = Block(words, 1);
                    var ballCollider = Game().Ball.GetComponent<Collider2D>();
                    // The relative velocity points along y with the given speed, and the contact
                    // point is the block's position.
                    Engine.Collide(hitBlock.GetComponentInChildren<Collider2D>(), ballCollider,
                        new Vector2(0, Number(words[3])), hitBlock.transform.position);
                    done = string.Format("ball hit block {0} {1} at {2}", words[1], words[2], words[3]);
                    break;
                case "click":
                    // Only active buttons are searched, and the first one whose name matches
                    // exactly is invoked.
                    var button = Engine.Active<Button>().FirstOrDefault(b => b.name == words[1]);
                    if (button == null) return "no active button " + words[1];
                    button.onClick.Invoke();
                    done = "clicked " + words[1];
                    break;
                case "back":
                    Engine.Press(KeyCode.Escape);
                    done = "back";
                    break;
                case "show":
                    return Show();
                default:
                    return "commands: wait S, tap I J, ball Y, enter TRIGGER [OTHER], hit I J SPEED, click NAME, back, show";
            }
            // One step lets the engine act on the input before Status reads the texts.
            Engine.Step();
            return done + "; " + Status();
        }

        static GameManager Game()
        {
            return UnityEngine.Object.FindObjectOfType<GameManager>();
        }

        /// <summary>
        /// Parses with the invariant culture, so "0.5" means a half on any machine locale.
        /// </summary>
        static float Number(string word)
        {
            return float.Parse(word, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// words[at] indexes the BlockSet components under BlockSpace, and words[at+1] indexes that
        /// set's items. So "1 0" is the first item of the second set, and an index past the end
        /// throws.
        /// </summary>
        static BlockItem Block(string[] words, int at)
        {
            var set = Game().BlockSpace.GetComponentsInChildren<BlockSet>()[int.Parse(words[at])];
            return set.items[int.Parse(words[at + 1])];
        }

        /// <summary>
        /// Returns the collider named at words[at], and sets next to the index just past the words
        /// it used. ball uses one word, "line N" two, "block I J" three, and any other name one.
        /// </summary>
        static Collider2D Collider(string[] words, int at, out int next)
        {
            next = at + 1;
            switch (words[at])
            {
                case "ball":
                    return Game().Ball.GetComponent<Collider2D>();
                case "line":
                    next = at + 2;
                    return Game().LinePosition.GetComponentsInChildren<LineItem>()
                        .First(l => l.position == int.Parse(words[at + 1])).GetComponent<Collider2D>();
                case "block":
                    next = at + 3;
                    // The true argument lets an inactive collider child be found.
                    return Block(words, at + 1).GetComponentInChildren<Collider2D>(true);
                default:
                    // GameObject.Find sees only active objects.
                    var go = GameObject.Find(words[at]);
                    if (go == null) throw new ArgumentException("no active object " + words[at]);
                    return go.GetComponent<Collider2D>();
            }
        }

        static string Status()
        {
            var game = Game();
            // Without a GameManager, as on the title scene, only the scene name is reported.
            if (game == null) return "scene " + SceneManager.GetActiveScene().name;
            return string.Format("score {0}, best {1}, stars {2}, {3}", game.ScoreText.text, game.BestScore.text, game.StarCnt.text, game.GetState());
        }

        /// <summary>The scene's name, each active text with its object's name, and the open popups.</summary>
        public static string Show()
        {
            // Empty UI texts are left out, but every active TextMesh is listed. The popups line is
            // always last and present even when empty, with ViewBase names before GameResultPopup
            // names.
            var lines = new[] { "scene " + SceneManager.GetActiveScene().name }
                .Concat(Engine.Active<Text>().Where(t => t.text != "").Select(t => t.name + ": " + t.text))
                .Concat(Engine.Active<TextMesh>().Select(t => t.name + ": " + t.text))
                .Concat(new[] { "popups: " + string.Join(", ", Engine.Active<ViewBase>().Select(v => v.name)
                    .Concat(Engine.Active<GameResultPopup>().Select(v => v.name))) });
            return string.Join(Environment.NewLine, lines);
        }
    }
}
