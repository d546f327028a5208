/*
 * Holds text fragments that script code can be built from, for JavaScript scripts that drive
 * devices through an smd object. The constructor fills every array once, and afterwards each one
 * is reachable through a property and can be replaced. Control-structure snippets are split into
 * pieces, with standalone "\r\n" elements for line breaks. The tutorials and thermocouple tests
 * are each one long string in a one-element array. Device examples come in SMD3 and SMD4 variants
 * because the two script dialects use different mode numbers and movement calls.
 */
namespace Valberio.Lansatix.Core.Library
{
    public class SnippetLibrary
    {
        private string[] forLoop;
        private string[] whileLoop;
        private string[] forEach;
        /// <summary>
        /// These three are public fields and are also wrapped by If, Ifelse and Switch, so
        /// assigning either the field or its property changes what the other returns.
        /// </summary>
        public string[] _If;
        public string[] _Ifelse;
        public string[] _switch;
        private string[] moveExample;
        private string[] moveExampleSMD4;
        private string[] move10Seconds;
        private string[] smd4tutorial;
        private string[] smd3tutorial;
        private string[] tcsmd3;
        private string[] tcsmd4;

        /// <summary>
        /// Each getter returns the stored array itself rather than a copy, so a caller that edits
        /// an element changes that snippet for every later reader of this instance.
        /// </summary>
        public string[] ForLoop { get => forLoop; set => forLoop = value; }
        public string[] WhileLoop { get => whileLoop; set => whileLoop = value; }
        public string[] Foreach { get => forEach; set => forEach = value; }
        public string[] If { get => _If; set => _If = value; }
        public string[] Ifelse { get => _Ifelse; set => _Ifelse = value; }
        public string[] Switch { get => _switch; set => _switch = value; }
        public string[] MoveExample { get => moveExample; set => moveExample = value; }
        public string[] MoveExampleSMD4 { get => moveExampleSMD4; set => moveExampleSMD4 = value;}
        public string[] Move10Seconds { get => move10Seconds; set => move10Seconds = value; }
        public string[] SMD4Tutorial { get => smd4tutorial; set => smd4tutorial = value; }
        public string[] SMD3Tutorial { get => smd3tutorial; set => smd3tutorial = value; }
        public string[] TCSMD3 { get => tcsmd3; set => tcsmd3 = value; }
        public string[] TCSMD4 { get => tcsmd4; set => tcsmd4 = value; }

        /// <summary>
        /// Sets all thirteen snippets through their properties, so a new instance has every one
        /// filled; callers may still replace any of them afterwards, including with null.
        /// </summary>
        public SnippetLibrary()
        {
            // Joined in order, these six pieces give the header line, an opening brace, one empty
            // line for the body and a closing brace; ForLoop, Foreach and If reuse the same
            // six-piece pattern.
            WhileLoop = new string[] { "while(/* condition */)", "\r\n", "{", "\r\n", "\r\n", "}" };
            // The loop variable is declared with var and starts at 0, and the bound is left as a
            // comment placeholder in the header for the user to replace.
            ForLoop = new string[] {"for(var i = 0; i< /* condition */; i++)", "\r\n", "{", "\r\n", "\r\n", "}" };
            // Unlike the C-style loops, this produces the JavaScript callback form, so its last
            // piece closes both the function body and the forEach call with "});".
            Foreach = new string[] { "/* collection */.forEach(function(item)", "\r\n", "{", "\r\n", "\r\n", "});" };
            If = new string[] { "if(/* condition */)", "\r\n", "{", "\r\n", "\r\n", "}" };
            // Repeats the if pattern after an else line, giving thirteen pieces with an empty body
            // line in each branch.
            Ifelse = new string[] { "if(/* condition */)", "\r\n", "{", "\r\n", "\r\n", "}", "\r\n", "else", "\r\n", "{", "\r\n", "\r\n", "}" };
            // Some pieces here carry their own trailing line break instead of using a separate
            // "\r\n" element, so the case and default labels each end their own line. The list
            // also ends with a line break, unlike the other control snippets, which end on a
            // brace.
            Switch = new string[] { "switch(/* switch_on */)", "\r\n", "{", "\r\n", "case\"\":\r\n", "break;\r\n", "\r\n", "default:\r\n", "break;", "\r\n", "}", "\r\n" };
            // Every statement but the last ends in a line break, so the four pieces form four
            // lines. This variant selects a device named "device" and uses Mode(2), the value the
            // SMD3 tutorial gives for Remote Mode.
            MoveExample = new string[] { "smd.Select(\"device\");\r\n", "smd.Mode(2);\r\n", "smd.Acceleration(100);\r\n", "smd.MoveRelative(10);"};
            // Same four steps as MoveExample but in the SMD4 dialect: it selects Device_0 and uses
            // Mode(1), which the SMD4 tutorial names as Remote Mode.
            MoveExampleSMD4 = new string[] { "smd.Select(\"Device_0\");\r\n", "smd.Mode(1);\r\n", "smd.Acceleration(100);\r\n", "smd.MoveRelative(10);" };
            // Runs the motor clockwise for ten seconds and then stops. StepFrequency(1000) sets
            // the speed, 1000 full steps per second by the tutorial text, MoveVelocityCW starts
            // the motion, and DelaySeconds(10) holds it before Stop. It uses the SMD4 call set,
            // with Mode(1) and the clockwise call.
            Move10Seconds = new string[] { "smd.Select(\"Device_0\");\r\n", "smd.Mode(1);\r\n", "smd.Acceleration(1000);\r\n", "smd.StepFrequency(1000);\r\n", "smd.MoveVelocityCW();\r\n", "smd.DelaySeconds(10);\r\n", "smd.Stop();"};
            // The whole tutorial is one string built with +, so the array has a single element. It
            // differs from SMD3Tutorial only in the Remote Mode number and in the movement calls
            // with their comments. Here those calls are MoveVelocityCW and MoveVelocityCounterCW
            // rather than MoveVelocity with "+" or "-". It ends by indexing MotorTemperature()[0]
            // because read-back functions return one value per selected device.
            SMD4Tutorial = new string[] { "// ----------------- Here is a brief tutorial on writing scripts -------------------------\r\n" +
                "//\r\n" +
                "// Scripts are written in plain JavaScript, for which there is plenty of documentation\r\n" +
                "// available online. But, note that most of it is targeted towards JavaScript\r\n" +
                "// running inside a web browser, which provides additional objects and functions\r\n" +
                "// which do not exist here. For example, alert() brings up a message box when\r\n" +
                "// run in a web browser, but here will result in an error \"alert is not defined\"\r\n" +
                "\r\n" +
                "// Functions for interacting with the SMD are made available by the SMD object.\r\n" +
                "// to access them, type \"smd.\" and a list of available functions appears.\r\n" +
                "// You can also use the shortcut Ctrl-k or Ctrl-space to open the autocomplete menu.\r\n" +
                "// As you navigate the list, help for each appears in the top right corner\r\n" +
                "// of the application, above the output log.\r\n" +
                "\r\n" +
                "// Selecting devices -------------------------------------------------------------------\r\n" +
                "//\r\n" +
                "// Most scripts will start with selecting the device or devices you want to work with\r\n" +
                "// All, a selection of devices, or a single device may be selected as illustrated below:\r\n" +
                "\r\n" +
                " smd.SelectAll()\r\n" +
                " smd.Select([\"Device_0\",\"Device_1\"])\r\n" +
                " smd.Select(\"Device_0\")\r\n" +
                "\r\n" +
                "// To use all functions of the device, it must be in Remote Mode:\r\n" +
                "\r\n" +
                " smd.Mode(1)\r\n" +
                "\r\n" +
                "// Programming motor movements ---------------------------------------------------------\r\n" +
                "//\r\n" +
                "// Start by configuring the devices as desired\r\n" +
                "\r\n" +
                " smd.RunCurrent(1)           // Phase current 1 A when motor is at target speed\r\n" +
                " smd.HoldCurrent(0)          // Phase current 0 A when motor stopped\r\n" +
                " smd.AccelerationCurrent(1)  // Phase current 1 A during acceleration\r\n" +
                " smd.Acceleration(5000)      // Acceleration is 5000 Hz/s\r\n" +
                " smd.Deceleration(5000)      // Deceleration is 5000 Hz/s\r\n" +
                " smd.StartFrequency(10)      // Start frequency is 10 Hz\r\n" +
                " smd.StepFrequency(1000)     // Step frequency is 1000 Hz, or 1000 full steps per second\r\n" +
                "\r\n" +
                "// Perform a simple sequence of movements 3 times then stop\r\n" +
                "\r\n" +
                " for(i = 0; i < 3; i++){\r\n" +
                "\r\n" +
                "     // Start moving the motor in a clockwise direction\r\n" +
                "     smd.MoveVelocityCW()\r\n" +
                "\r\n" +
                "     // Wait 1 second\r\n" +
                "     smd.DelaySeconds(1);\r\n" +
                "\r\n" +
                "     // Start moving the motor in a counter-clockwise direction\r\n" +
                "     smd.MoveVelocityCounterCW()\r\n" +
                "\r\n" +
                "     // Wait 1 second\r\n" +
                "     smd.DelaySeconds(1);\r\n" +
                " }\r\n" +
                "\r\n" +
                " smd.Stop()\r\n" +
                "\r\n" +
                "// Reading back data ------------------------------------------------------------------\r\n" +
                "//\r\n" +
                "// Because multiple devices can be selected at once, functions that read back data\r\n" +
                "// return an array of values rather than a single value. \r\n" +
                "//\r\n" +
                "// For example, at present, one device is selected. To read back its motor\r\n" +
                "// temperature, the following code might be used:\r\n" +
                "\r\n" +
                " t0 = smd.MotorTemperature()[0];\r\n" +
                " smd.Log(\"Device_0 motor temperature is \" + t0)\r\n"};

            // Mode(2) is Remote Mode in this SMD3 text, and the direction is passed to
            // MoveVelocity as a "+" or "-" string instead of through separate clockwise and
            // counter-clockwise calls.
            SMD3Tutorial = new string[] { "// ----------------- Here is a brief tutorial on writing scripts -------------------------\r\n" +
                "//\r\n" +
                "// Scripts are written in plain JavaScript, for which there is plenty of documentation\r\n" +
                "// available online. But, note that most of it is targeted towards JavaScript\r\n" +
                "// running inside a web browser, which provides additional objects and functions\r\n" +
                "// which do not exist here. For example, alert() brings up a message box when\r\n" +
                "// run in a web browser, but here will result in an error \"alert is not defined\"\r\n" +
                "\r\n" +
                "// Functions for interacting with the SMD are made available by the SMD object.\r\n" +
                "// to access them, type \"smd.\" and a list of available functions appears.\r\n" +
                "// You can also use the shortcut Ctrl-k or Ctrl-space to open the autocomplete menu.\r\n" +
                "// As you navigate the list, help for each appears in the top right corner\r\n" +
                "// of the application, above the output log.\r\n" +
                "\r\n" +
                "// Selecting devices -------------------------------------------------------------------\r\n" +
                "//\r\n" +
                "// Most scripts will start with selecting the device or devices you want to work with\r\n" +
                "// All, a selection of devices, or a single device may be selected as illustrated below:\r\n" +
                "\r\n" +
                " smd.SelectAll()\r\n" +
                " smd.Select([\"Device_0\",\"Device_1\"])\r\n" +
                " smd.Select(\"Device_0\")\r\n" +
                "\r\n" +
                "// To use all functions of the device, it must be in Remote Mode:\r\n" +
                "\r\n" +
                " smd.Mode(2)\r\n" +
                "\r\n" +
                "// Programming motor movements ---------------------------------------------------------\r\n" +
                "//\r\n" +
                "// Start by configuring the devices as desired\r\n" +
                "\r\n" +
                " smd.RunCurrent(1)           // Phase current 1 A when motor is at target speed\r\n" +
                " smd.HoldCurrent(0)          // Phase current 0 A when motor stopped\r\n" +
                " smd.AccelerationCurrent(1)  // Phase current 1 A during acceleration\r\n" +
                " smd.Acceleration(5000)      // Acceleration is 5000 Hz/s\r\n" +
                " smd.Deceleration(5000)      // Deceleration is 5000 Hz/s\r\n" +
                " smd.StartFrequency(10)      // Start frequency is 10 Hz\r\n" +
                " smd.StepFrequency(1000)     // Step frequency is 1000 Hz, or 1000 full steps per second\r\n" +
                "\r\n" +
                "// Perform a simple sequence of movements 3 times then stop\r\n" +
                "\r\n" +
                " for(i = 0; i < 3; i++){\r\n" +
                "\r\n" +
                "     // Start moving the motor in the positive direction\r\n" +
                "     smd.MoveVelocity(\"+\")\r\n" +
                "\r\n" +
                "     // Wait 1 second\r\n" +
                "     smd.DelaySeconds(1);\r\n" +
                "\r\n" +
                "     // Start moving the motor the negative direction\r\n" +
                "     smd.MoveVelocity(\"-\")\r\n" +
                "\r\n" +
                "     // Wait 1 second\r\n" +
                "     smd.DelaySeconds(1);\r\n" +
                " }\r\n" +
                "\r\n" +
                " smd.Stop()\r\n" +
                "\r\n" +
                "// Reading back data ------------------------------------------------------------------\r\n" +
                "//\r\n" +
                "// Because multiple devices can be selected at once, functions that read back data\r\n" +
                "// return an array of values rather than a single value. \r\n" +
                "//\r\n" +
                "// For example, at present, one device is selected. To read back its motor\r\n" +
                "// temperature, the following code might be used:\r\n" +
                "\r\n" +
                " t0 = smd.MotorTemperature()[0];\r\n" +
                " smd.Log(\"Device_0 motor temperature is \" + t0)\r\n"};

            // Bake-mode thermocouple check for SMD3. It enters Bake with Mode(4) and starts
            // baking, then reads MotorTemperature before and after a 15-second delay. It returns
            // to Remote with Mode(2) and calls QuickStop. It logs that the thermocouple is
            // connected correctly only when the later reading parses as the larger number, so an
            // equal or lower reading logs the incorrect message.
            TCSMD3 = new string[] { "//-----------------------Thermocouple Input Test-----------------------\r\n" +
                "\r\n" +
                "\r\n" +
                "// Select Device_0\r\n" +
                "smd.Select(\"Device_0\")\r\n" +
                "\r\n" +
                "// Declare a function called testTC()\r\n" +
                "function testTC() {\r\n" +
                "    // Set the SMD mode to Bake\r\n" +
                "    smd.Mode(4);\r\n" +
                "    // Start Bake mode\r\n" +
                "    smd.StartBake();\r\n" +
                "    // Record the starting temperature and store it under startingtemp variable \r\n" +
                "    let startingtemp = smd.MotorTemperature();\r\n" +
                "    // Output the starting temeprature to Output Log\r\n" +
                "    smd.Log(\"Starting Temperature: \" + startingtemp)\r\n" +
                "    // Wait 15 seconds \r\n" +
                "    smd.DelaySeconds(15);\r\n" +
                "    // Record the starting temperature and store it under endtemp variable \r\n" +
                "    let endtemp = smd.MotorTemperature();\r\n" +
                "    // Output the ending temeprature to Output Log\r\n" +
                "    smd.Log(\"Ending Temperature: \" + endtemp)\r\n" +
                "    // Set mode to Remote\r\n" +
                "    smd.Mode(2);\r\n" +
                "    // Stop the motor within 1 second\r\n" +
                "    smd.QuickStop()\r\n" +
                "\r\n" +
                "    // If the starting temperature is colder than ending temperature\r\n" +
                "    if (parseFloat(startingtemp) < parseFloat(endtemp)) {\r\n" +
                "        // Output the thermocouple input is connected correct\r\n" +
                "        smd.Log(\"Thermo-couple is connected correctly\");\r\n" +
                "    }\r\n" +
                "    else\r\n" +
                "       {\r\n" +
                "        // Otherwise Output the thermocuple is connected inccorectly\r\n" +
                "        smd.Log(\"Thermo-couple is connected incorrectly\");\r\n" +
                "    } \r\n" +
                "    \r\n" +
                "}    \r\n" +
                "\r\n" +
                "// Call the testTC() function\r\n" +
                "testTC()\r\n"};

            // Same test as TCSMD3 but with the SMD4 mode numbers, 3 for Bake and 1 for Remote; the
            // two strings differ only in those two Mode calls.
            TCSMD4 = new string[] { "//-----------------------Thermocouple Input Test-----------------------\r\n" +
                "\r\n" +
                "\r\n" +
                "// Select Device_0\r\n" +
                "smd.Select(\"Device_0\")\r\n" +
                "\r\n" +
                "// Declare a function called testTC()\r\n" +
                "function testTC() {\r\n" +
                "    // Set the SMD mode to Bake\r\n" +
                "    smd.Mode(3);\r\n" +
                "    // Start Bake mode\r\n" +
                "    smd.StartBake();\r\n" +
                "    // Record the starting temperature and store it under startingtemp variable \r\n" +
                "    let startingtemp = smd.MotorTemperature();\r\n" +
                "    // Output the starting temeprature to Output Log\r\n" +
                "    smd.Log(\"Starting Temperature: \" + startingtemp)\r\n" +
                "    // Wait 15 seconds \r\n" +
                "    smd.DelaySeconds(15);\r\n" +
                "    // Record the starting temperature and store it under endtemp variable \r\n" +
                "    let endtemp = smd.MotorTemperature();\r\n" +
                "    // Output the ending temeprature to Output Log\r\n" +
                "    smd.Log(\"Ending Temperature: \" + endtemp)\r\n" +
                "    // Set mode to Remote\r\n" +
                "    smd.Mode(1);\r\n" +
                "    // Stop the motor within 1 second\r\n" +
                "    smd.QuickStop()\r\n" +
                "\r\n" +
                "    // If the starting temperature is colder than ending temperature\r\n" +
                "    if (parseFloat(startingtemp) < parseFloat(endtemp)) {\r\n" +
                "        // Output the thermocouple input is connected correct\r\n" +
                "        smd.Log(\"Thermo-couple is connected correctly\");\r\n" +
                "    }\r\n" +
                "    else\r\n" +
                "       {\r\n" +
                "        // Otherwise Output the thermocuple is connected inccorectly\r\n" +
                "        smd.Log(\"Thermo-couple is connected incorrectly\");\r\n" +
                "    } \r\n" +
                "    \r\n" +
                "}    \r\n" +
                "\r\n" +
                "// Call the testTC() function\r\n" +
                "testTC()\r\n" };
        }
    }
}
