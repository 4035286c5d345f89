/* 收银页面（RightWorkArea.ProductSale、ServiceSale、OnlineProductSale、OnlineServiceSale）的脚本：购物车、会员卡、结账。 */
var vipCard = '';

//加入购物车：同一商品再次加入时数量加一
function inputByCart(id, name, description, price) {
    var row = $('#byCartProduct tr').filter(function () { return $(this).data('id') === id; });
    if (row.length > 0) {
        var qua = row.find('.qua');
        qua.text(parseInt(qua.text(), 10) + 1);
    } else {
        row = $('<tr></tr>').data('id', id).data('name', name).data('price', parseFloat(price) || 0);
        row.append($('<td></td>').text(name), $('<td></td>').text(description), $('<td></td>').text(price), $('<td class="qua">1</td>'));
        $('#byCartProduct').append(row);
    }
    updateTotalPrices();
}

function updateTotalPrices() {
    var total = 0;
    $('#byCartProduct tr').each(function () { total += $(this).data('price') * parseInt($(this).find('.qua').text(), 10); });
    $('#totalPrices').text(Math.round(total * 100) / 100);
}

//清空购物车
function ClearProduct() {
    $('#byCartProduct').empty();
    updateTotalPrices();
}

//会员卡登录：产品收银用 loginon，服务收银用 loginons
function vipLogin(url) {
    var card = $('#vipusername').val();
    $.post(url, { card: card }, function (data) {
        if (data.VIPName) {
            vipCard = card;
            $('#usersName').text(data.VIPName);
            $('#Loginon').hide();
            $('#Loginout').show();
        } else {
            alert('会员卡号不存在：' + card);
        }
    }, 'json');
}
function loginon() { vipLogin('../ProductOrder/GetVIPName'); }
function loginons() { vipLogin('../ServiceOrder/GetVIPName'); }

function loginout() {
    vipCard = '';
    $('#usersName').text('');
    $('#vipusername').val('');
    $('#Loginout').hide();
    $('#Loginon').show();
}

//结账：产品 settleAccounts，服务 settleAccountss
function settle(url) {
    var rows = $('#byCartProduct tr');
    if (rows.length === 0) { alert('购物车是空的，请先加入商品。'); return; }
    var data = { name: [], qua: [], price: [], vipCard: vipCard };
    rows.each(function () {
        data.name.push($(this).data('name'));
        data.qua.push(parseInt($(this).find('.qua').text(), 10));
        data.price.push($(this).data('price'));
    });
    $.ajax({ type: 'POST', url: url, data: data, traditional: true, dataType: 'json',
        success: function (result) {
            alert(result.OperationMessage);
            if (result.OperationStatus) { ClearProduct(); }
        },
        error: function () { alert('结账失败，请重试。'); }
    });
}
function settleAccounts() { settle('../ProductOrder/Index'); }
function settleAccountss() { settle('../ServiceOrder/Index'); }
