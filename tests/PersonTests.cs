/*
 * Registers a fresh account and opens the person centre. It checks that the title shows the number
 * and that every book is marked unactivated in red. It then tries activation with an empty code
 * and with a code the server refuses, and opens and closes both agreement pages.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PersonTests
{
    [Fact]
    public void PersonCentreShowsTheAccountAndRefusedActivation()
    {
        string number = MainHelper.Register();
        World.Click("BtnPerson");
        Assert.Equal(number, World.Find("Title").GetComponent<Text>().text);
        Assert.Equal("获取激活码请找当地服务商或致电：400-000-0000", World.Find("TipsLink").GetComponent<Text>().text);
        foreach (string book in new[] { "qd1", "qd2", "ylc1", "ylc2", "ylc3", "ylc4" })
        {
            Text state = World.Find(book + "_IsOpen").GetComponent<Text>();
            Assert.Equal("(未激活)", state.text);
            Assert.Equal(Color.red, state.color);
        }

        // An empty code gets a toast at once, before any request.
        World.Click("BtnActive");
        Assert.Equal("请输入激活码！", World.Toast);
        World.Type("inputMa", "ABCD1234");
        World.Click("BtnActive");
        // The refusal comes back from the server, and QD1 stays closed (0).
        World.Until(() => World.Toast == "激活码无效!", "the server's refusal");
        Assert.Equal(0, ExpiredUtils.isOpenQd1);

        World.Click("Btn_xy");
        Assert.True(World.Active("XyPage"));
        World.Click("Btn_XY_Close");
        Assert.False(World.Active("XyPage"));
        World.Click("Btn_zc");
        Assert.True(World.Active("ZcPage"));
        World.Click("Btn_ZC_Close");
        Assert.False(World.Active("ZcPage"));
        World.Click("BtnPersonReturn");
        Assert.False(World.Active("Person"));
    }
}
